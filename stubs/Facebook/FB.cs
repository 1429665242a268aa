// Stand-in for the Facebook SDK (sign-in service): FB and FBResult. No network: Init finishes at
// once, installs are counted locally, sign-in is refused, so the player is never logged in.
using System;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isGameShown);
public delegate void FacebookDelegate(FBResult result);

/// <summary>Answer handed to a FacebookDelegate: response text or an error.</summary>
public class FBResult : IDisposable
{
	string text;
	string error;

	public FBResult(string text, string error)
	{
		this.text = text;
		this.error = error;
	}

	public string Text { get { return text; } }
	public string Error { get { return error; } }
	/// <summary>Lets go of the answer: Text and Error are null afterwards.</summary>
	public void Dispose()
	{
		text = null;
		error = null;
	}
}

public static class FB
{
	static readonly object sync = new object();
	static bool initialized;
	static int installsPublished;

	/// <summary>Always false: sign-in is not available on this host.</summary>
	public static bool IsLoggedIn { get { return false; } }

	/// <summary>Marks the SDK ready and reports it at once.</summary>
	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
	{
		lock (sync) initialized = true;
		if (onInitComplete != null)
		{
			onInitComplete();
		}
	}

	/// <summary>Records one install (after Init) and answers with the running count.</summary>
	public static void PublishInstall(FacebookDelegate callback)
	{
		FBResult result;
		lock (sync)
		{
			result = initialized
				? new FBResult("{\"install_published\":true,\"count\":" + (++installsPublished) + "}", null)
				: new FBResult(null, "FB.Init has not been called");
		}
		Answer(callback, result);
	}

	/// <summary>Sign-in is refused; the player stays logged out.</summary>
	public static void Login(string scope, FacebookDelegate callback)
	{
		bool ready;
		lock (sync) ready = initialized;
		string error = ready
			? "Facebook sign-in is not available here (scope: " + scope + ")"
			: "FB.Init has not been called";
		Answer(callback, new FBResult(null, error));
	}

	/// <summary>Requests need a signed-in player, so this always answers with an error.</summary>
	public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients, string data, string title, FacebookDelegate callback)
	{
		string error = string.IsNullOrEmpty(message)
			? "AppRequest needs a message"
			: "AppRequest '" + title + "' refused: not logged in";
		Answer(callback, new FBResult(null, error));
	}

	static void Answer(FacebookDelegate callback, FBResult result)
	{
		if (callback != null)
		{
			callback(result);
		}
	}
}
