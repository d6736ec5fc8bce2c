/*
 * LocalizedBaseException is the contract that Language.ExceptionToUserMessage uses to take a title
 * and body straight from an exception. LocalizedException fills both from one key, e.g. key "Foo"
 * reads "Foo_Title" and "Foo_Body" through Language.Get.
 */
using System;

namespace TelsaRio.Common.Functionallity
{
    public abstract class LocalizedBaseException : Exception
    {
		public abstract string GetTitle();
        public abstract string GetBody();
    }

    public class LocalizedException : LocalizedBaseException
	{ 
        public string Key{ get; private set; }

        public LocalizedException(string key)
        {
            Key = key;
        }

		public override string ToString()
		{
			return "[LocalizedException: Key=" + Key + "]";
		}

        public override string GetTitle()
        {
            return Common.Language.Get(Key + "_Title");
        }

        public override string GetBody()
        {
            return Common.Language.Get(Key + "_Body");
        }
	}
}
