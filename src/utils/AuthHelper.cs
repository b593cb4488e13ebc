using System;
using System.Threading.Tasks;
using Firebase.Auth;
using UnityEngine.Events;

namespace utils {
    /// <summary>
    /// Firebase sign-in through the Facebook or Google login. user is null while signed out.
    /// </summary>
    internal class AuthHelper {
        internal enum AUTH_TYPE { Facebook, Google }
        // Fail first: a result that nothing set reads as a failure.
        internal enum AUTH_RESULT { Fail, Success, FailSignEmailExists }

        internal class User {
            internal readonly string userId, displayName;

            internal User(FirebaseUser user) {
                userId = user.UserId;
                displayName = user.DisplayName;
            }
        }

        internal static AuthHelper me { get; } = new AuthHelper();

        internal User user { get; private set; }

        /// <summary>
        /// Restores the user signed in on an earlier run.
        /// </summary>
        internal void Init(Action<AUTH_RESULT> callback) {
            FirebaseUser current = FirebaseAuth.DefaultInstance.CurrentUser;
            user = current == null ? null : new User(current);
            callback(user != null ? AUTH_RESULT.Success : AUTH_RESULT.Fail);
        }

        internal void SignIn(AUTH_TYPE type, Action<AUTH_RESULT> callback) {
            Credential credential = type == AUTH_TYPE.Facebook ? FacebookAuthProvider.GetCredential() : GoogleAuthProvider.GetCredential();
            Task<FirebaseUser> signIn = FirebaseAuth.DefaultInstance.SignInWithCredentialAsync(credential);
            Utils.WhenCompleted(signIn, () => {
                if (signIn.Status != TaskStatus.RanToCompletion) {
                    callback(AUTH_RESULT.Fail);
                    return;
                }
                user = new User(signIn.Result);
                callback(AUTH_RESULT.Success);
            });
        }

        internal void SignOut() {
            FirebaseAuth.DefaultInstance.SignOut();
            user = null;
        }
    }
}
