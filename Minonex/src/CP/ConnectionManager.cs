/*
 * Keeps, in the ASP.NET session, a stack of sign-in levels, each a provisioning engine connection
 * paired with a Hashtable of level data such as the working user and domain. Login clears the
 * stack and pushes a base level; AutoLogin signs in as a child with the current credentials and
 * pushes it on top; Logout pops one level. CurrentProvEngine reads the top, FirstProvEngine the
 * bottom, and both throw on an empty stack. The engine class comes from ProvEngineType, whose
 * readers block until a type has been set.
 */
using System;
using System.Web;
using System.Collections;
using System.Globalization;
using System.Threading;
using System.Resources;
using Minonex.WVH;
using Minonex.Lib.UI.I18N;


namespace Minonex.CP
{
    //==============================================================================
    // ConnectionManager
    //==============================================================================
    public class ConnectionManager
    {


        public static String _(String str)
        {
            return GlobalStrings.GetString(str);
        }


        /// <summary>
        /// The mutex starts owned, so readers block until the setter releases it; each reader then
        /// releases it at once so the next waiter can go on.
        /// </summary>
        public static Type ProvEngineType
        {
            get
            {
                if (_provEngineType == null)
                {
                    // Gives up after 15 seconds with an error instead of waiting forever.
                    if (_provEngineTypeMutex.WaitOne(15 * 1000 /* 15 seconds */, false) == false)
                    {
                        throw new Exception(_("MSGID_956"));
                    }

                    _provEngineTypeMutex.ReleaseMutex();
                }

                return _provEngineType;
            }

            // ReleaseMutex requires the calling thread to own the mutex, which at start is the
            // thread that ran the class's static initialization.
            set
            {
                _provEngineType = value;
                _provEngineTypeMutex.ReleaseMutex();
            }
        }


        /// <summary>
        /// Stores a session value, and does nothing outside an HTTP request.
        /// </summary>
        static void SetSession(String name, String val)
        {
            if (HttpContext.Current != null)
                HttpContext.Current.Session[name] = val;
        }

        static String _getDomain(String username)
        {
            int idx = username.IndexOf('@');
            if (idx != -1)
            {
                return username.Substring(idx + 1);
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// The master values go to the session for the whole sign-in, while the working user goes
        /// into this level's own data.
        /// </summary>
        static void _setMasterUsername(ProvEnginePair pair, String username)
        {
            String domain = _getDomain(username);
            HttpContext.Current.Session["MasterUsername"] = username;
            HttpContext.Current.Session["MasterDomain"] = domain;
            _setWorkingUsername(pair, username);
        }

        /// <summary>
        /// Stores the culture in the session and the level data and applies it to the current
        /// thread.
        /// </summary>
        static void _setLocaleInfo(ProvEnginePair pair, String language)
        {
            CultureInfo ci = new CultureInfo(Language.INSTANCE.GetCILanguageName(language), false);
            HttpContext.Current.Session[ResConsts.Culture] = ci;
            HttpContext.Current.Session[ResConsts.CILetterCode] = ci.Name;  // help for the encoding select form rebuild
            // .NET Framework does not accept a neutral culture such as "de" as CurrentCulture, so
            // then only the UI culture is set.
            if (!ci.IsNeutralCulture)
            {
                Thread.CurrentThread.CurrentCulture = ci;
            }
            Thread.CurrentThread.CurrentUICulture = ci;
            pair.LoginLevelData[ResConsts.Culture] = ci;
        }

        static void _setMasterOUID(int OUID)
        {
            HttpContext.Current.Session["MasterOUID"] = OUID;
        }

        static void _setWorkingDomain(ProvEnginePair pair, String domain)
        {
            pair.LoginLevelData["WorkingDomain"] = domain;
        }

        /// <summary>
        /// Setting the working user also resets the working domain to that user's domain.
        /// </summary>
        static void _setWorkingUsername(ProvEnginePair pair, String username)
        {
            pair.LoginLevelData["WorkingUsername"] = username;
            pair.LoginLevelData["WorkingDomain"] = _getDomain(username);
        }

        public static void Login(String username, String password)
        {
            Login(username, password, null);
        }

        /// <summary>
        /// The new level is signed in before anything else changes, so a failed sign-in leaves the
        /// existing stack as it was; a bad password surfaces as BadUserPasswordLoginException.
        /// </summary>
        public static void Login(String username, String password, String language)
        {
            ProvEnginePair newPair = new ProvEnginePair();

            try
            {
                newPair.ProvEngine.SetLoginInfo(username, password, null, true);
            }
            catch (BadUserPasswordException)
            {
                throw new BadUserPasswordLoginException();
            }

            _setMasterUsername(newPair, username);
            _setMasterOUID(newPair.ProvEngine.Login.OUID);
            _setLocaleInfo(newPair, language);
            // Clearing drops the levels of any earlier sign-in before the new base level goes on.
            ProvEngineStack.Clear();
            push(newPair);
        }

        /// <summary>
        /// Signs in as child with the current level's user and password, so the stack must not be
        /// empty.
        /// </summary>
        public static void AutoLogin(String child)
        {
            LoginInfo li = CurrentProvEngine().Login;

            ProvEnginePair newPair = new ProvEnginePair();
            newPair.ProvEngine.SetLoginInfo(li.user, li.password, child, true);
            LoginRole levelRole = newPair.ProvEngine.Login.role;
            // For a user-level child the child string is a user name; otherwise it becomes the
            // working domain, and that level stores no working user.
            if (levelRole == LoginRole.User)
            {
                _setWorkingUsername(newPair, child);
            }
            else
            {
                _setWorkingDomain(newPair, child);
            }
            push(newPair);
        }

        /// <summary>
        /// Created and stored on first access, so it is not null while a session exists.
        /// </summary>
        static Stack ProvEngineStack
        {
            get
            {
                Stack istack = (Stack)HttpContext.Current.Session["ProvEngineStack"];
                if (istack == null)
                {
                    istack = new Stack();
                    HttpContext.Current.Session["ProvEngineStack"] = istack;
                }
                return istack;
            }
        }

        static void push(ProvEnginePair pair)
        {
            ProvEngineStack.Push(pair);
        }

        /// <summary>
        /// The engine and level data made by the pair's constructor are replaced by the given
        /// engine and an empty table, so this level keeps no return URL.
        /// </summary>
        static void push(IProvEngineConn pe)
        {
            ProvEnginePair pair = new ProvEnginePair();
            pair.ProvEngine = pe;
            pair.LoginLevelData = new Hashtable();
            ProvEngineStack.Push(pair);
        }

        static ProvEnginePair pop()
        {
            return (ProvEngineStack.Count == 0) ? null : (ProvEnginePair)ProvEngineStack.Pop();
        }

        static ProvEnginePair top()
        {
            return (ProvEngineStack.Count == 0) ? null : (ProvEnginePair)ProvEngineStack.Peek();
        }

        /// <summary>
        /// A Stack enumerates from top to bottom, so the last item seen is the bottom level, the
        /// one Login pushed; null on an empty stack.
        /// </summary>
        static ProvEnginePair first()
        {
            System.Collections.IEnumerator iter = ProvEngineStack.GetEnumerator();
            object ret = null;
            while (iter.MoveNext())
            {
                ret = iter.Current;
            }
            return ret as ProvEnginePair;
        }

        static void _verifyProvEnginePair(ProvEnginePair pair)
        {
            if (pair == null)
            {
                throw new Exception(_("MSGID_468"));
            }
        }

        /// <summary>
        /// Throws the not-logged-in error instead of returning null.
        /// </summary>
        static ProvEnginePair _getFirstPair()
        {
            ProvEnginePair pair = first();
            _verifyProvEnginePair(pair);
            return pair;
        }

        static ProvEnginePair _getCurrentPair()
        {
            ProvEnginePair pair = top();
            _verifyProvEnginePair(pair);
            return pair;
        }

        public static IProvEngineConn FirstProvEngine()
        {
            return _getFirstPair().ProvEngine;
        }

        public static IProvEngineConn CurrentProvEngine()
        {
            return _getCurrentPair().ProvEngine;
        }

        public static Boolean HasRole(SecondaryLoginRole role)
        {
            return CurrentProvEngine().Login.HasRole(role);
        }

        public static Hashtable CurrentLoginLevelData()
        {
            return _getCurrentPair().LoginLevelData;
        }

        public static bool IsStackEmpty
        {
            get
            {
                return (top() == null);
            }
        }

        /// <summary>
        /// True once AutoLogin has pushed at least one level above the base.
        /// </summary>
        public static bool IsAutoLoggedIn
        {
            get
            {
                return (ProvEngineStack.Count > 1);
            }
        }

        /// <summary>
        /// Leaves the current sign-in level: the level below it, if any, is current again.
        /// </summary>
        public static void Logout()
        {
            pop();
        }

        /// <summary>
        /// Serializable so it can be kept in session state.
        /// </summary>
        [Serializable]
        internal class ProvEnginePair
        {
            public IProvEngineConn ProvEngine = null;
            public Hashtable LoginLevelData = null;
            public ProvEnginePair()
            {
                // Reading ProvEngineType may block as that property does; an HttpContext is needed
                // for the request URL recorded as AutoLoginReturnUrl.
                ProvEngine = (IProvEngineConn)Activator.CreateInstance(ProvEngineType);
                LoginLevelData = new Hashtable();
                LoginLevelData["AutoLoginReturnUrl"] = HttpContext.Current.Request.RawUrl;
            }
        }


        static private Type _provEngineType = null;
        /// <summary>
        /// Owned by the thread that runs the static initialization, which keeps readers of
        /// ProvEngineType waiting until the setter releases it.
        /// </summary>
        static Mutex _provEngineTypeMutex = new Mutex(true);
    }
    //==============================================================================
    // End of ConnectionManager
    //==============================================================================
}
