// Stand-in for Unity's Android bridge (AndroidJavaObject/AndroidJavaClass/AndroidJavaRunnable).
// Instead of reaching a Java VM, each object is a table of the Java methods and fields the game
// uses (UnityPlayer.currentActivity, its resources/configuration/locale, the billing controller).
// A name missing from the table fails the way JNI does: with an exception naming it.
using System;
using System.Collections.Generic;

public delegate void AndroidJavaRunnable();

/// <summary>Thrown for a Java-side failure: unknown class, method or field, or a bad argument.</summary>
public class AndroidJavaException : Exception
{
	public AndroidJavaException(string message) : base(message) { }
}

public class AndroidJavaObject
{
	readonly string className;
	readonly Dictionary<string, Func<object[], object>> methods = new Dictionary<string, Func<object[], object>>();
	readonly Dictionary<string, Func<object>> fields = new Dictionary<string, Func<object>>();

	internal AndroidJavaObject(string className)
	{
		this.className = className;
	}

	internal AndroidJavaObject Method(string name, Func<object[], object> body)
	{
		methods[name] = body;
		return this;
	}

	internal AndroidJavaObject Field(string name, Func<object> read)
	{
		fields[name] = read;
		return this;
	}

	public void Call(string method, params object[] args)
	{
		Invoke(method, args);
	}

	public T Call<T>(string method, params object[] args)
	{
		return Cast<T>(Invoke(method, args), className + "." + method + "()");
	}

	public T Get<T>(string field)
	{
		Func<object> read;
		if (!fields.TryGetValue(field, out read))
		{
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no field '" + field + "' in class " + className);
		}
		return Cast<T>(read(), className + "." + field);
	}

	public T GetStatic<T>(string field)
	{
		Func<object> read;
		if (!AndroidBridge.TryGetStatic(className, field, out read))
		{
			throw new AndroidJavaException("java.lang.NoSuchFieldError: no static field '" + field + "' in class " + className);
		}
		return Cast<T>(read(), className + "." + field);
	}

	object Invoke(string method, object[] args)
	{
		Func<object[], object> body;
		if (method == null || !methods.TryGetValue(method, out body))
		{
			throw new AndroidJavaException("java.lang.NoSuchMethodError: no method '" + method + "' in class " + className);
		}
		return body(args ?? new object[0]);
	}

	static T Cast<T>(object value, string what)
	{
		if (value is T)
		{
			return (T)value;
		}
		if (value == null && !typeof(T).IsValueType)
		{
			return default(T);
		}
		throw new AndroidJavaException(what + " gives " + (value == null ? "void" : value.GetType().Name) + ", not " + typeof(T).Name);
	}

	/// <summary>Argument i of a call, which must be of type T.</summary>
	internal static T Arg<T>(object[] args, int i, string method)
	{
		if (args.Length <= i || !(args[i] is T))
		{
			throw new AndroidJavaException("java.lang.IllegalArgumentException: " + method + " expects a " + typeof(T).Name + " as argument " + (i + 1));
		}
		return (T)args[i];
	}
}

/// <summary>A Java class, for its static fields.</summary>
public class AndroidJavaClass : AndroidJavaObject
{
	public AndroidJavaClass(string className) : base(className)
	{
		if (!AndroidBridge.KnowsClass(className))
		{
			throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
		}
	}
}

/// <summary>The Java side as far as the game sees it.</summary>
static class AndroidBridge
{
	const string UnityPlayer = "com.unity3d.player.UnityPlayer";
	static readonly object sync = new object();
	static AndroidJavaObject activity;

	internal static bool KnowsClass(string className)
	{
		return className == UnityPlayer;
	}

	internal static bool TryGetStatic(string className, string field, out Func<object> read)
	{
		read = null;
		if (className == UnityPlayer && field == "currentActivity")
		{
			read = () => Activity;
		}
		return read != null;
	}

	static AndroidJavaObject Activity
	{
		get
		{
			lock (sync)
			{
				if (activity == null)
				{
					var configuration = new AndroidJavaObject("android.content.res.Configuration")
						.Field("locale", () => NewLocale());
					var resources = new AndroidJavaObject("android.content.res.Resources")
						.Method("getConfiguration", args => configuration);
					activity = new AndroidJavaObject("com.unity3d.player.UnityPlayerActivity")
						.Method("runOnUiThread", args =>
						{
							// The host's one thread is the UI thread, so the runnable runs now.
							AndroidJavaObject.Arg<AndroidJavaRunnable>(args, 0, "runOnUiThread")();
							return null;
						})
						.Method("getResources", args => resources)
						.Field("billingController", () => BillingService.Controller);
				}
				return activity;
			}
		}
	}

	static AndroidJavaObject NewLocale()
	{
		string language = LanguageFromLang(Environment.GetEnvironmentVariable("LANG"));
		return new AndroidJavaObject("java.util.Locale")
			.Method("getLanguage", args => language);
	}

	/// <summary>"ru_RU.UTF-8" gives "ru"; unset, "C" or "POSIX" give "en".</summary>
	internal static string LanguageFromLang(string lang)
	{
		if (string.IsNullOrEmpty(lang))
		{
			return "en";
		}
		int end = lang.IndexOfAny(new[] { '_', '.', '@', '-' });
		string code = (end < 0 ? lang : lang.Substring(0, end)).ToLowerInvariant();
		return code.Length == 0 || code == "c" || code == "posix" ? "en" : code;
	}
}
