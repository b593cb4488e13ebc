/*
 * Calls AuthHelper.me.Init on Start; Login requests a Google sign-in, ignoring both results.
 */
using UnityEngine;
using utils;

public class dummy:MonoBehaviour
{
	void Start()
	{
		AuthHelper.me.Init((result)=>{});
	}

	public void Login()
	{
		AuthHelper.me.SignIn(AuthHelper.AUTH_TYPE.Google, (result)=>{});
	}
}
