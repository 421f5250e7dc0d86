/*
 * A three-screen account form drawn with Unity's immediate-mode GUI: sign in, signed in, and
 * register. Each OnGUI call draws only the screen for the current state, and button handlers
 * change that state, so the next call draws the new screen. Accounts are User objects stored
 * through Prefs under the key "user-" plus the typed name, each holding a random salt and a PBKDF2
 * hash. The typed name, password and last error live in fields so that the text boxes keep their
 * contents from one GUI call to the next.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

[Serializable]
public class Login : MonoBehaviour
{
	private String username;
	private String password;
	protected User currentUser;
	private String errorMessage;
	/// <summary>
	/// 0 is the sign-in form, 1 the signed-in screen and 2 the registration form; any other value
	/// draws nothing.
	/// </summary>
	protected int state;
		
	/// <summary>
	/// Starts the text fields and the error label from empty strings rather than null.
	/// </summary>
	public Login ()
	{
	    username = String.Empty;
	    password = String.Empty;
	    errorMessage = String.Empty;
	}

	public virtual void OnGUI ()
	{
            if (state == 0)
            {
        		username = GUI.TextField(new Rect(0, 0, 200, 30), username);
        		password = GUI.PasswordField(new Rect(0, 30, 200, 30), password, '*');
        		if (GUI.Button(new Rect(0, 60, 100, 30), "Login"))
        		{
        			// A null result from Prefs.Load is read as "no such account".
        			User user = Prefs.Load<User>("user-" + username, null);
        			if (user == null)
        			{
        				errorMessage = "User doesn\'t exist.";
        				// Returning ends this call early, so the Register button and error label
        				// are skipped until the next GUI call.
        				return;
        			}
        			if (!user.CheckPassword(password))
        			{
        				errorMessage = "Wrong password.";
        				return;
        			}
        			// An account saved before passwords were hashed gets its hash now.
        			if (String.IsNullOrEmpty(user.salt))
        			{
        				// Gives an account with no salt a fresh salt and hash, and saves it so the
        				// next sign-in takes the hashed path.
        				user.SetPassword(password);
        				Prefs.Save<User>("user-" + username, user);
        			}
        			errorMessage = String.Empty;
        			currentUser = user;
        			state = 1;
        		}
        		if (GUI.Button(new Rect(100, 60, 100, 30), "Register"))
        		{
        			state = 2;
        		}
        		GUI.Label(new Rect(0, 90, 200, 30), errorMessage);
            }
            else if (state == 1)
            {
        		GUI.Label(new Rect(0, 0, 200, 30), "Hi " + currentUser.username + "!");
        		if (GUI.Button(new Rect(0, 30, 100, 30), "Logout"))
        		{
        			currentUser = null;
        			state = 0;
        		}
        		if (GUI.Button(new Rect(100, 30, 100, 30), "Delete profile"))
        		{
        			// The key is rebuilt from the typed name, which is unchanged here because this
        			// screen has no text field.
        			Prefs.Delete("user-" + username);
        			currentUser = null;
        			state = 0;
        		}
            }
            else if (state == 2)
            {
        		username = GUI.TextField(new Rect(0, 0, 200, 30), username);
        		password = GUI.PasswordField(new Rect(0, 30, 200, 30), password, '*');
        		if (GUI.Button(new Rect(0, 60, 200, 30), "Register"))
        		{
        			User user = Prefs.Load<User>("user-" + username, null);
        			// Registration refuses a name whose key already holds an account.
        			if (user != null)
        			{
        				errorMessage = "User already exists.";
        				return;
        			}
        			user = new User();
        			user.username = username;
        			user.SetPassword(password);
        			Prefs.Save<User>("user-" + username, user);
        			errorMessage = String.Empty;
        			currentUser = user;
        			state = 1;
        		}
        		GUI.Label(new Rect(0, 90, 200, 30), errorMessage);
            }
	}	
	
	[Serializable]
	public class User
	{
	   public string username;
	   // A salted PBKDF2 hash of the password, never the password itself.
	   public string password;
	   public string salt;

		public virtual void SetPassword(string value)
		{
			// The 16 random bytes become a 24-character Base64 salt, which must be set before Hash
			// runs because Hash decodes it.
			byte[] bytes = new byte[16];
			RandomNumberGenerator.Fill(bytes);
			salt = Convert.ToBase64String(bytes);
			password = Hash(value);
		}

		/// <summary>
		/// An account saved before passwords were hashed has no salt and holds the password itself.
		/// </summary>
		public virtual bool CheckPassword(string value)
		{
			// With a salt, the candidate is hashed with the stored salt and the two Base64 strings
			// are compared.
			return String.IsNullOrEmpty(salt) ? password == value : password == Hash(value);
		}

		private string Hash(string value)
		{
			// PBKDF2 with HMAC-SHA256, 600000 iterations and a 32-byte output, which gives a
			// 44-character Base64 string.
			return Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(value, Convert.FromBase64String(salt), 600000, HashAlgorithmName.SHA256, 32));
		}
	}
}
