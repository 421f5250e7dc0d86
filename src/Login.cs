using UnityEngine;
using System;
using Boo.Lang;
using UnityScript;
using UnityScript.Lang;

[Serializable]
public class Login : MonoBehaviour
{
	private String username;
	private String password;
	protected User currentUser;
	private String errorMessage;
	protected int state;
		
	public Login ()
	{
	    username = String.Empty;
	    password = String.Empty;
	    errorMessage = String.Empty;
	}

	public virtual void OnGUI ()
	{
		int currentState = state;
        {
            if (currentState == 0)
            {
        		username = GUI.TextField(new Rect(0, 0, 200, 30), username);
        		password = GUI.PasswordField(new Rect(0, 30, 200, 30), password, "*"[0]);
        		if (GUI.Button(new Rect(0, 60, 100, 30), "Login"))
        		{
        			User user = Prefs.Load<User>("user-" + username, null);
        			if (user == null)
        			{
        				errorMessage = "User doesn\'t exist.";
        				return;
        			}
        			if (user.password != password)
        			{
        				errorMessage = "Wrong password.";
        				return;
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
            else if (currentState == 1)
            {
        		GUI.Label(new Rect(0, 0, 200, 30), "Hi " + currentUser.username + "!");
        		if (GUI.Button(new Rect(0, 30, 100, 30), "Logout"))
        		{
        			currentUser = null;
        			state = 0;
        		}
        		if (GUI.Button(new Rect(100, 30, 100, 30), "Delete profile"))
        		{
        			Prefs.Delete("user-" + username);
        			currentUser = null;
        			state = 0;
        		}
            }
            else if (currentState == 2)
            {
        		username = GUI.TextField(new Rect(0, 0, 200, 30), username);
        		password = GUI.PasswordField(new Rect(0, 30, 200, 30), password, "*"[0]);
        		if (GUI.Button(new Rect(0, 60, 200, 30), "Register"))
        		{
        			User user = Prefs.Load<User>("user-" + username, null);
        			if (user != null)
        			{
        				errorMessage = "User already exists.";
        				return;
        			}
        			user = new User();
        			user.username = username;
        			user.password = password;
        			Prefs.Save<User>("user-" + username, user);
        			errorMessage = String.Empty;
        			currentUser = user;
        			state = 1;
        		}
        		GUI.Label(new Rect(0, 90, 200, 30), errorMessage);
            }
        }
	}	
	
	[Serializable]
	public class User
	{
	   public string username;
	   public string password;

		public User ()
		{
		}
	}
}
