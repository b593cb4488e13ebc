/*
 * UI display helpers. ArcGraphic rebuilds its mesh as a ring arc of quads, drawn up to
 * fillPercent, with half-circle caps on partial arcs; EmptyGraphic produces an empty mesh.
 * LocalTranslator fetches a LocalizationItem by its key and writes the item's text into whichever
 * text component sits on the same object, both on enable and whenever ChangeLanguages sweeps the
 * scene. NightColorTheme records the object's original color and sprites once, then switches
 * between them and serialized night values. The switch follows the saved night-mode setting or
 * ChangeColorModes, and acts only when the light/night state flips.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using TMPro;
using utils;
using ui;
using ui.display;
using game;
using game.entities;
using data;
using UnityEngine.UI;

namespace displayUtils
{
	/// <summary>
	/// Draws an arc band whose outer radius comes from the rect's width and pivot. Each segment
	/// spans 360/segments degrees, and the arc starts at startDegree.
	/// </summary>
	[ExecuteInEditMode]
	internal class ArcGraphic : UnityEngine.UI.Graphic
	{
		[SerializeField][Range(0,360)] internal int startDegree;
		/// <summary>
		/// These fields are internal and not serialized, so they keep these defaults unless code
		/// sets them; fill turns the band into pie wedges that meet at the centre.
		/// </summary>
		internal bool fill, clockwise = true;
		internal int thickness = 9;
		[SerializeField][Range(0,360)] internal int segments = 96;
		[SerializeField][Range(0.0f,1f)] private float _fillPercent = 0.5f;
		
		/// <summary>
		/// Scratch buffers for one polygon, reused for every quad or triangle to avoid allocating
		/// per segment.
		/// </summary>
		UIVertex[] uiVertices = new UIVertex[4];
		Vector2[] uvs = new Vector2[4];
		Vector2[] pos = new Vector2[4];
		
		/// <summary>
		/// Changing the fill marks the vertices dirty, so Unity calls OnPopulateMesh again and the
		/// arc redraws.
		/// </summary>
		internal float fillPercent { get{return _fillPercent;} set{ _fillPercent = value; SetVerticesDirty(); } }
		
		/// <summary>
		/// Corner UVs match pos order: outer-previous, outer-next, inner-next, inner-previous. They
		/// are only set here, in Start.
		/// </summary>
		protected override void Start() 
		{
			uvs[0] = new Vector2(0, 0);
			uvs[1] = new Vector2(0, 1);
			uvs[2] = new Vector2(1, 1);
			uvs[3] = new Vector2(1, 0);
		}
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			// oRad is negative for a positive pivot, so points land at the angle plus 180 degrees.
			// Example: pivot 0.5, width 100, thickness 9 gives oRad -50 and iRad -41.
			float 	deg	= Mathf.Deg2Rad * startDegree,
					oRad = -rectTransform.pivot.x * rectTransform.rect.width,
					iRad = oRad + thickness,
					degOfs	= Mathf.Deg2Rad * (360f / segments);
			
			// Example with 96 segments: fill 0.5 gives drawSide (int)48.5 = 48 and end 46, so 47
			// quads span 176.25 degrees; fill 1 gives end 95, so 96 quads close the circle.
			int drawSide = (int)((segments + 1) * _fillPercent);
			int end = drawSide - 2;
			// A tiny non-zero fill would give a negative end and draw nothing, so it is raised to
			// a single segment; a fill of exactly 0 leaves end negative, and the mesh stays empty.
			if(end < 0 && _fillPercent != 0)
			{
				end = 0;
			}
			// Clockwise swaps the two radii, from -50/-41 to -41/-50, so the polygon winding still
			// faces the camera when the angle steps the other way.
			if(clockwise)
			{
				oRad = iRad;
				iRad = oRad - thickness;
			}

			vh.Clear();
			
			float 	rad = deg,
					cos, sin;
					
			// Start points of the first edge at the starting angle, on the outer and inner radius.
			Vector2 	oldPos = new Vector2( oRad * Mathf.Cos(rad), oRad * Mathf.Sin(rad) ),
						oldPosI = new Vector2( iRad * Mathf.Cos(rad), iRad * Mathf.Sin(rad) );

			for ( int i = 0; i <= end; i++ )
			{
                // Each pass advances one segment and builds a polygon from the previous edge to
                // the new edge.
                rad	+= clockwise ? -degOfs : degOfs;

				cos	= Mathf.Cos(rad);
				sin	= Mathf.Sin(rad);

                pos[0] = oldPos;
				pos[1] = new Vector2( oRad * cos, oRad * sin );
				
				// In fill mode both inner corners collapse to the centre, and AddRectPoly then
				// emits a single triangle.
				if(fill)
				{
					pos[2] = Vector2.zero;
					pos[3] = Vector2.zero;
				}
				else
				{
					pos[2] = new Vector2( iRad * cos, iRad * sin );
					pos[3] = oldPosI;
				}

				AddRectPoly(vh);
				
				// The new edge becomes the previous edge for the next segment; in fill mode
				// oldPosI is just the centre.
				oldPos 	= pos[1];
				oldPosI 	= pos[2];
				
				//add round corner
				if(!fill && _fillPercent != 1f && _fillPercent != 0f)
				{
					// Caps go on the first and last segments only, and only for a partial,
					// unfilled ring. With one segment (end 0) that segment gets both caps.
					if(i == 0 || i == end)
					{
						AddRoundEdge(i == 0, rad, oRad, vh);
						if(end == 0)
						{
							AddRoundEdge(false, rad, oRad, vh);
						}
					}	
				}
			}
		}
		/// <summary>
		/// Builds a half-disc fan centred on the band's midline: at the start angle for the first
		/// cap, and at the current angle turned by 180 degrees for the end cap.
		/// </summary>
		void AddRoundEdge(bool first, float rad, float outer, VertexHelper vh)
		{
			// Fan steps are thickness/6, raised to 3 or else capped at segments/4. Example:
			// thickness 9 gives 1, which becomes 3, so dOfs is 45 degrees and 4 slices cover 180
			// degrees.
			int steps = thickness / 6;
			steps = steps < 3 ? 3 : (steps > segments / 4 ? segments / 4 : steps);
			float dOfs = Mathf.Deg2Rad * (180f / (steps + 1));
			// Half the thickness, negative when clockwise to match the swapped radii. Either way
			// outer plus this value is the band's midline, for example -50 + 4.5 = -45.5.
			float diam = thickness * (clockwise ? -0.5f : 0.5f);
			
			float orjRad = first ? Mathf.Deg2Rad * startDegree : rad;
			float startRad = first ? 0 : Mathf.PI;
			rad = orjRad + startRad;
			
			Vector2 oldPos = new Vector2((outer + diam) * Mathf.Cos(orjRad), (outer + diam) * Mathf.Sin(orjRad));
			float cos, sin;
			// First point on the cap's rim, reached from the centre by turning to the start angle.
			Vector2 temp = oldPos + new Vector2(diam * Mathf.Cos(rad), diam * Mathf.Sin(rad));
			for ( int i = 0; i <= steps; i++ )
			{
                rad	+= dOfs;

				cos	= Mathf.Cos(rad);
				sin	= Mathf.Sin(rad);

                pos[0] = temp;
				pos[1] = oldPos + new Vector2( diam * cos, diam * sin );
				
				// Both inner corners are the centre, so the fourth vertex makes a zero-area second
				// triangle; every slice is effectively a fan triangle.
				pos[2] = oldPos;
				pos[3] = oldPos;
				
				AddRectPoly(vh);
				
				temp 	= pos[1];
			}
		}
		
		/// <summary>
		/// Copies pos into vertices with the graphic's color and the fixed UVs, then appends them
		/// to the mesh.
		/// </summary>
		void AddRectPoly(VertexHelper vh)
		{
			for (int i = 0; i < pos.Length; i++) 
			{
				uiVertices[i].color = color;
				uiVertices[i].position = pos[i];
				uiVertices[i].uv0 = uvs[i];
			}
			
			// Indices are offset by the current vertex count so the triangles refer to the
			// vertices added just below.
			int dif = vh.currentVertCount;
			vh.AddVert(uiVertices[0]);
			vh.AddVert(uiVertices[1]);
			vh.AddVert(uiVertices[2]);
			vh.AddTriangle(dif, dif+2, dif+1);
			
			// Only unfilled segments need the second triangle to complete the quad.
			if(!fill)
			{
				vh.AddVert(uiVertices[3]);
				vh.AddTriangle(dif, dif+3, dif+2);
			}
		}

	}

	/// <summary>
	/// A Graphic with no geometry, so nothing is drawn.
	/// </summary>
	internal class EmptyGraphic : Graphic
	{
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

    /// <summary>
    /// Feeds localized text to a Text, TextWithBg or TMP_Text on the same object.
    /// </summary>
    public class LocalTranslator : MonoBehaviour
    {
        /// <summary>
        /// Lookup key for Localization.GetItem; it is hidden in the inspector but still serialized.
        /// </summary>
        [SerializeField][HideInInspector] private string _key;
        internal string key{ get{ return _key; } }
        private string _text;
        /// <summary>
        /// The setter writes to a single component, checking Text, then TextWithBg, then TMP_Text.
        /// </summary>
        internal string text
        {
            get{ return _text; }
            set
            {
                _text = value;
                if(_textComp )
                {
                    _textComp.text = _text;
                }
                else if(_textWBgComp)
                {
                    _textWBgComp.text = _text;
                }
                else if(_textTmpComp)
                {
                    _textTmpComp.text = _text;
                }
            }
        }
        /// <summary>
        /// Looked up lazily and cached; a null result is retried on the next access, while
        /// ChangeLocalizedItem can replace the cached item.
        /// </summary>
        private LocalizationItem _localized;
        internal LocalizationItem localized
        {
            get
            {
                if(_localized == null)
                {
                    _localized = Localization.GetItem(_key);
                }
                return _localized;
            }
        }
        private Text _textComp;
        private TextWithBg _textWBgComp;
        private TMP_Text _textTmpComp;
        
        /// <summary>
        /// Starts with an empty delegate, so it can be invoked without a null check.
        /// </summary>
        internal event Action OnLanguageChanged = delegate{};
        [SerializeField] private bool _setOnEnable = true;

        internal object textUI
        {
            get
            {
                if(_textComp ) return _textComp;
                if(_textWBgComp) return _textWBgComp;
                if(_textTmpComp) return _textTmpComp;
                return null;
            }
        }
        
        /// <summary>
        /// A TextMeshPro component takes precedence over a TextMeshProUGUI one, and Text is only
        /// picked up when no TextMeshPro exists.
        /// </summary>
        private void Awake()
        {
            if(GetComponent<TextWithBg>()) 
            {
                _textWBgComp = GetComponent<TextWithBg>();
            }
            if(GetComponent<TextMeshProUGUI>()) 
            {
                _textTmpComp = GetComponent<TextMeshProUGUI>();
            }
            if(GetComponent<TextMeshPro>())
            {
                _textTmpComp = GetComponent<TextMeshPro>();
            }
            else if(GetComponent<Text>())
            {
                _textComp = GetComponent<Text>();
            }
        }
        
        /// <summary>
        /// Refreshes silently on enable, but only once UIManager reports ready and the flag allows
        /// it.
        /// </summary>
        private void OnEnable()
        {
            if(UIManager.isReady && _setOnEnable) LanguageChanged(false);
        }
        
        /// <summary>
        /// When no item is found the text is left as it was, yet the event still fires if
        /// requested.
        /// </summary>
        internal void LanguageChanged(bool fireEvent = true)
        {
            if(localized != null)
            {
                text = localized.text;
            }
            if(fireEvent)
            {
                OnLanguageChanged();
            }
        }
        
        /// <summary>
        /// Before UIManager is ready the item is only stored, and it is applied on the next enable
        /// or language change.
        /// </summary>
        internal void ChangeLocalizedItem(LocalizationItem item)
        {
            _localized = item;
            if(!UIManager.isReady) return;
            LanguageChanged(false);
        }
        
        /// <summary>
        /// Resolves the components on each call, so it works before Awake has cached them, writing
        /// to every matching component without updating text.
        /// </summary>
        public void SetEditorText(string s)
        {
            if(GetComponent<TextWithBg>())
            {
                GetComponent<TextWithBg>().text = s;
            }
            if(GetComponent<TextMeshProUGUI>())
            {
                GetComponent<TextMeshProUGUI>().text = s;
            }
            if(GetComponent<TextMeshPro>())
            {
                GetComponent<TextMeshPro>().text = s;
            }
            else if(GetComponent<Text>())
            {
                GetComponent<Text>().text = s;
            }
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects by default; inactive ones pick up the
        /// language through OnEnable.
        /// </summary>
        internal static void ChangeLanguages()
        {
            var l = FindObjectsOfType<LocalTranslator>();
            for(int i=0; i<l.Length; i++)
            {
                l[i].LanguageChanged();
            }
        }
    }
    
    /// <summary>
    /// Switches an object's color and/or sprites between captured defaults and night variants.
    /// </summary>
    internal class NightColorTheme : MonoBehaviour
    {
		private const float ANIM_TIME = .35f;
		[SerializeField] private Color _color;
		public Color color{ get{ return _color; } }
		[SerializeField] private Sprite _sprite;
		public Sprite sprite{ get{ return _sprite; } }
		[SerializeField] private Sprite _pressedSprite;
		public Sprite pressedSprite{ get{ return _pressedSprite; } }
		[SerializeField] private bool _buttonColorMode;
		[SerializeField] private bool _buttonSwapMode, _ignoreAutoChange;
		
		/// <summary>
		/// A clear _defColor means color is not themed, either because _color is clear or because
		/// no supported component was found.
		/// </summary>
		private Color _currentColor, _defColor = Color.clear;
		
		public Color currentColor
		{
			get
			{
				CheckInit();
				return _currentColor;
			}
		}
		private Sprite _currentSprite;
		public Sprite currentSprite
		{
			get
			{
				CheckInit();
				return _currentSprite;
			}
		}
		private Sprite _currentPressedSprite;
		public Sprite currentPressedSprite
		{
			get
			{
				CheckInit();
				return _currentPressedSprite;
			}
		}
		
		public Color defColor
		{
			get
			{
				CheckInit();
				return _defColor;
			}
		}
		private Sprite _defSprite;
		public Sprite defSprite
		{
			get
			{
				CheckInit();
				return _defSprite;
			}
		}
		private Sprite _defPressedSprite;
		public Sprite defPressedSprite
		{
			get
			{
				CheckInit();
				return _defPressedSprite;
			}
		}
		
		/// <summary>
		/// _prevLight starts true, so the object is assumed to show its default look, and a first
		/// Change(true) does nothing.
		/// </summary>
		private bool _inited, _started, _prevLight = true;
		/// <summary>
		/// Captures the defaults once, from the first matching source: Button colors in button
		/// mode, then Graphic, SpriteRenderer and Camera. The getters call it, so it can run before
		/// Awake.
		/// </summary>
		private void CheckInit()
		{
			if(_inited) return;
			if(_color.Compare(Color.clear) == false)
			{
				if(_buttonColorMode && GetComponent<Button>() != null)
				{
					_defColor = GetComponent<Button>().colors.normalColor;
				}
				else if(GetComponent<Graphic>() != null)
				{
					_defColor = GetComponent<Graphic>().color;
				}
				else if(GetComponent<SpriteRenderer>() != null)
				{
					_defColor = GetComponent<SpriteRenderer>().color;
				}
				else if(GetComponent<Camera>() != null)
				{
					_defColor = GetComponent<Camera>().backgroundColor;
				}
				_currentColor = _defColor;
			}
			// Sprite defaults are read only when a night sprite is assigned; without an Image or
			// SpriteRenderer, defSprite stays null and sprite swapping is skipped.
			if(_sprite != null)
			{
				if(GetComponent<Image>() != null)
				{
					_defSprite = GetComponent<Image>().sprite;
				}
				else if(GetComponent<SpriteRenderer>() != null)
				{
					_defSprite = GetComponent<SpriteRenderer>().sprite;
				}
				if(_buttonSwapMode && GetComponent<Button>() != null)
				{
					_defPressedSprite = GetComponent<Button>().spriteState.pressedSprite;
				}
				_currentSprite = _defSprite;
				_currentPressedSprite = _defPressedSprite;
			}
			_inited = true;
		}
		
		private void Awake()
		{
			CheckInit();
		}
		/// <summary>
		/// Unity runs OnEnable before Start, so the first application happens here; _started then
		/// lets later enables re-apply.
		/// </summary>
		private void Start()
		{
			_started = true;
			if(data.DataManager.data != null && !_ignoreAutoChange)
			{
				ForceChange();
			}
		}
		private void OnEnable()
		{
			if(_started && data.DataManager.data != null && !_ignoreAutoChange)
			{
				ForceChange();
			}
		}
		
		/// <summary>
		/// Restores the defaults before disabling; re-enabling the component re-applies the theme
		/// through OnEnable.
		/// </summary>
		internal void RevertAndDisable()
		{
			Change(true);
			enabled = false;
		}
		
		/// <summary>
		/// Example: settings_nightMode true gives Change(false), which applies the night values.
		/// DataManager.data must be loaded.
		/// </summary>
		internal void ForceChange()
		{
			Change(!data.DataManager.data.settings_nightMode);
		}
		
		/// <summary>
		/// Does nothing unless the light state differs from the last one applied. It sets the
		/// current values and pushes them to the same component chosen in CheckInit.
		/// </summary>
		internal void Change(bool light = false, bool anim = false)
		{
			if(_prevLight == light) return;
			_prevLight = light;
			if(defColor.Compare(Color.clear) == false)
			{
				_currentColor = light ? defColor : _color;
				// Button mode sets normal and highlighted colors instantly, with no tween.
				if(_buttonColorMode && GetComponent<Button>() != null)
				{
					ColorBlock cblock = GetComponent<Button>().colors;
					cblock.normalColor = currentColor;
					cblock.highlightedColor = currentColor;
					GetComponent<Button>().colors = cblock;
				}
				else if(GetComponent<Graphic>() != null)
				{
					// The animated path tweens for ANIM_TIME using DOTween's DOColor.
					if(anim)
					{
						GetComponent<Graphic>().DOColor(currentColor, ANIM_TIME);
					}
					else
					{
						GetComponent<Graphic>().color = currentColor;
					}
				}
				else if(GetComponent<SpriteRenderer>() != null)
				{
					if(anim)
					{
						GetComponent<SpriteRenderer>().DOColor(currentColor, ANIM_TIME);
					}
					else
					{
						GetComponent<SpriteRenderer>().color = currentColor;
					}
				}
				else if(GetComponent<Camera>() != null)
				{
					if(anim)
					{
						GetComponent<Camera>().DOColor(currentColor, ANIM_TIME);
					}
					else
					{
						GetComponent<Camera>().backgroundColor = currentColor;
					}
				}
			}
			// Sprites always switch instantly, and the pressed sprite only changes in button swap
			// mode.
			if(defSprite != null)
			{
				_currentSprite = light ? defSprite : _sprite;
				_currentPressedSprite = light ? defPressedSprite : _pressedSprite;
				if(GetComponent<Image>() != null)
				{
					GetComponent<Image>().sprite = currentSprite;
				}
				else if(GetComponent<SpriteRenderer>() != null)
				{
					GetComponent<SpriteRenderer>().sprite = currentSprite;
				}
				if(_buttonSwapMode && GetComponent<Button>() != null)
				{
					SpriteState sprState = GetComponent<Button>().spriteState;
					sprState.pressedSprite = currentPressedSprite;
					GetComponent<Button>().spriteState = sprState;
				}
			}
		}

        /// <summary>
        /// Applies the mode to every active theme, animated by default. _ignoreAutoChange does not
        /// exempt a theme from this.
        /// </summary>
        internal static void ChangeColorModes(bool night, bool anim = true)
        {
            var l = FindObjectsOfType<NightColorTheme>();
            for(int i=0; i<l.Length; i++)
            {
                l[i].Change(!night, anim);
            }
        }
    }
}
