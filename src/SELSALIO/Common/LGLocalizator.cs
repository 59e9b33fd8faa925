/*
 * Looks up UI text for the current language in the xml/localizator/languages resource, which is
 * loaded when the object is created and released when it is destroyed.
 */
namespace SELSALIO.Common
{
    public class LGLocalizator : LGObject
    {
        private LGData m_data;
	    
		
	    public LGLocalizator()
	    {
            m_data = null;
	    }
	    
        public static LGLocalizator lgLocalizator()
	    {
		    return new LGLocalizator();
	    }

        protected override bool onCreate()
        {
            if (!base.onCreate())
                return false;
            m_data = LGData.lgDataFromResource("xml/localizator/languages");
            return true;
        }

        protected override void onDestroy()
        {
            m_data = null;
            base.onDestroy();
        }

        public string text(string name)
        {
            return this.text(name, string.Empty);
        }

        public string text(string name, string empty)
        {
            if (m_data == null)
                return empty;
            // The key is the language, a dot, then the name; with language en and name title it
            // reads the title attribute of the en node. The fallback is returned when the key is
            // missing or nothing is loaded.
            string key = LGApplication.app().language() + "." + name;
            if (!m_data.isAttr(key))
                return empty;
            return m_data.attrStr(key);
        }
	}
}
