/*
 * Developer logging helpers that tag each message with the calling class and method, found by
 * reading stack frames. WriteLine writes straight to the console, while Log, LogWarning and
 * LogError keep a newest-first in-memory list capped at MaxLogRows. LogInCloud sends an exception
 * with caller and tag details to App Center through LogAppCenter and to the platform's RayGun
 * sender. The console and cloud methods catch their own exceptions, so those calls do not throw
 * back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;

namespace TelsaRio.Common.Common
{
    public static class ConsoleEx
    {
        /// <summary>
        /// The newest entry is at index 0; ClearLog swaps in a new list, so a reference taken
        /// earlier keeps the old entries.
        /// </summary>
        public static List<string> DeveloperLog { get; private set; } = new List<string>();
        public static int MaxLogRows = 500;
        /// <summary>
        /// For a name starting with "&lt;", returns the text up to the first "&gt;", e.g.
        /// "&lt;Run&gt;b__0" gives "Run"; other names pass through unchanged.
        /// </summary>
        static string Clean(string methodName)
        {
			if (methodName.StartsWith("<", System.StringComparison.CurrentCulture))
			{
                return methodName.Substring(1, methodName.IndexOf(">", System.StringComparison.CurrentCulture) - 1);
			}
			return methodName;
        }

        /// <summary>
        /// Frame 0 is GetClass itself and 1 its caller, so the default 2 is the code that called
        /// WriteLine; for a nested type the enclosing type's name is used.
        /// </summary>
        static string GetClass(int level = 2)
        {
            StackFrame stackFrame = new StackFrame(level);
			MethodBase methodInformations = stackFrame.GetMethod();

            if(methodInformations.DeclaringType.ReflectedType != null){
                return methodInformations.DeclaringType.ReflectedType.Name;
            } else {
                return methodInformations.DeclaringType.Name;
            }
        }

        static string GetMethod(int level = 2, string parameters = "")
        {
			StackFrame stackFrame = new StackFrame(level);
			MethodBase methodInformations = stackFrame.GetMethod();
			// For a method inside a nested type with a "<...>" name, the label comes from that
			// type's name, e.g. "<Load>d__4" gives ".Load(params)".
			if (methodInformations.DeclaringType.ReflectedType != null && Clean(methodInformations.DeclaringType.Name).Length > 0)
			{
                return "." + Clean(methodInformations.DeclaringType.Name) + "("+parameters+")";
			}
            else
            {
                // Constructors print only the parameters after the class name, and property
                // accessors drop the "get_" or "set_" prefix and add [get] or [set].
                if(methodInformations.Name.Contains(".ctor")){
                    return "(" + parameters + ")";
                }
                else if (methodInformations.Name.StartsWith("get_", System.StringComparison.CurrentCulture))
                {
                    return "." + methodInformations.Name.Substring(4) + " [get] " + parameters;
                }
                else if (methodInformations.Name.StartsWith("set_", System.StringComparison.CurrentCulture))
                {
                    return "." + methodInformations.Name.Substring(4) + " [set] " + parameters;
                }
                else if (methodInformations.Name.StartsWith("<", System.StringComparison.CurrentCulture))
                {
                    return "." + methodInformations.Name.Substring(1, methodInformations.Name.IndexOf(">", System.StringComparison.CurrentCulture) - 1   ) + "(" + parameters + ")";
                }
                else
                {
                    return "." + methodInformations.Name + "()";
				}
			}
        }

		public static void WriteLine(string line = "")
		{
            try {
    			System.Console.WriteLine(GetClass() + GetMethod() + " " + line);
            } catch (System.Exception){
                // Ignore
            }
        }

        public static void WriteLine(this System.Exception ex, string parameters = "")
		{
            try {
			    // Newlines in the message become spaces so each entry stays on one console line.
			    System.Console.WriteLine(GetClass() + GetMethod(2, parameters) + " --> "+ex.GetType().Name +" <-- " +ex.Message.Replace("\n"," "));
            } catch (System.Exception){
                // Ignore
            }
		}

        public static string GetCallingClassMethod()
		{
			// Depth 3 skips this method and the LogInCloud overload that calls it, naming the code
			// that reported the exception.
			return GetClass(3) + GetMethod(3, "");
		}

        public static void LogWarning(string line)
        {
            InnerLog(line, "⚠️");
        }

        public static void LogError(string line)
        {
            InnerLog(line, "☠");
        }

        public static void Log(string line = "")
        {
            InnerLog(line);
        }

		public static void Log(this System.Exception ex, string parameters = "")
		{
			InnerLog("️--> " + ex.GetType().Name + " <-- " + ex.Message.Replace("\n", " "), "☠", parameters);
		}

        static void InnerLog(string line, string symbol = " ", string parameters = "")
        {
            // Depth 3 skips InnerLog and the public Log method, so the entry names the caller of
            // Log; the time is formatted as HH:mm:ss without a date.
            DeveloperLog.Insert(0, symbol+System.DateTime.Now.ToString("HH:mm:ss", CultureInfo.InvariantCulture) + " " + GetClass(3) + GetMethod(3, parameters) + " " + line);
            // Each removal at index MaxLogRows drops the oldest entry: with a cap of 500, a 501st
            // insert removes one, and lowering the cap trims repeatedly until the count matches.
            while(DeveloperLog.Count > MaxLogRows){
                DeveloperLog.RemoveAt(MaxLogRows);
            }
        }

        public static void ClearLog(){
            DeveloperLog = new List<string>();
        }

		public static void LogInCloud(this System.Exception e, string tag = null)
		{
            try {
                var dictionary = new Dictionary<string, string>
    			{
    				{ "TrackError called from", GetCallingClassMethod() }
    			};
                // A null tag leaves out the "Info" entry; the same tag is also passed to RayGun.
                if(tag != null){
                    dictionary["Info"] = tag;
                }

                LogAppCenter(e, dictionary);
                PlatformSpecific.Instance.RayGunClientSendInBackground(e, tag);
            } catch (System.Exception){
                // Ignore
            }
		}

		public static void LogInCloud(this System.Exception e, List<string> tags)
        {
            try {
                var dictionary = new Dictionary<string, string>
    			{
    				{ "TrackError called from", GetCallingClassMethod() }
    			};
                
                int i = 1;
                // Tags are numbered from 1 as Info1, Info2 and so on in list order; a null list
                // throws inside the try, so nothing is sent.
                tags.ForEach(tag => {
                    dictionary["Info"+(i++)] = tag;
                });

                LogAppCenter(e, dictionary);
                PlatformSpecific.Instance.RayGunClientSendInBackground(e, tags);
            } catch (System.Exception){
                // Ignore
            }
        }

		public static void LogAppCenter(System.Exception e, IDictionary<string, string> dictionary)
		{
            try{
                
                int i = 1;
				// Extra tags come from the platform; a tag with a colon after its first character
				// is split into key and value, e.g. "Robot:42" sets "Robot" to "42", while others
				// become Tag1, Tag2. Such keys can overwrite entries already in the dictionary.
				PlatformSpecific.Instance.AddInfoTags(new List<string>()).ForEach(tag =>
				{
					int index = tag.IndexOf(":", System.StringComparison.CurrentCulture);
					if (index > 0)
					{
						dictionary[tag.Substring(0, index)] = tag.Substring(index + 1);
					}
					else
					{
						dictionary["Tag" + (i++)] = tag;
					}
				});

                Microsoft.AppCenter.Crashes.Crashes.TrackError(e, dictionary);
                
            } catch (System.Exception){
                // Ignore
            }
		}
	}
}
