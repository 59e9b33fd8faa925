/*
 * Central application singleton for the game. The static create, update and destroy calls, driven
 * by an LGRoot, build one LGApplication, tick it and tear it down. start collects device, language
 * and platform identity, creates the event manager, and then has onStart build the remaining
 * subsystems (storage, session, bank, navigator and so on). Static helpers then read those device
 * traits to build resource paths. A lock-protected log queue lets any thread log; each update tick
 * drains it on the calling thread. Session open and close events update a per-user launch counter
 * and move the navigator back to the entry scenes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Common.Threads;
using SELSALIO.Common.Navigator;
using SELSALIO.Common.Modal;
using SELSALIO.Session;
using SELSALIO.Storage;
using SELSALIO.Bank;
using SELSALIO.WS.JSONCalls;

namespace SELSALIO.Common
{
    public class LGApplication : LGObjectUpdate
    {
        /// <summary>
        /// Values assigned to m_platform by start(), one per supported runtime family.
        /// </summary>
        public static string platformAndroid = "android";
        public static string platformIos = "ios";
        public static string platformWinphone = "winphone";
        public static string platformBlackberry = "blackberry";
        public static string platformOsx = "osx";
        public static string platformWindows = "windows";
        public static string eventWake = "/event/application/wake";
        public static string eventSleep = "/event/application/sleep";
        /// <summary>
        /// Segments of every skin resource path: part 1 is the device folder, part 2 the density
        /// folder, part 3 a file-name suffix. They are filled lazily once by loadPathParts and
        /// never reset, so later changes to device flags do not change paths.
        /// </summary>
        protected static string m_pathToImgPart1;
        protected static string m_pathToImgPart2;
        protected static string m_pathToImgPart3;
        protected static bool m_pathToImgReady = false;
        /// <summary>
        /// Latest tick time handed in by update(); now() returns it without touching the instance.
        /// </summary>
        private static long m_timeNow = 0;
        /// <summary>
        /// The single instance; create() refuses to build a second one, and onDestroy clears it so
        /// create() can run again.
        /// </summary>
        private static LGApplication m_application = null;
        private static LGRoot m_root = null;
        protected bool m_active;
        protected string m_friend;
        protected string m_device;
        protected string m_os;
        protected string m_vendor;
        protected string m_name;
        protected string m_project;
        protected string m_platform;
        protected string m_version;
        protected string m_language;
        protected int m_width;
        protected int m_height;
        protected int m_launchCount;
        protected bool m_phone;
        protected bool m_pad;
        protected bool m_pc;
        protected bool m_ld;
        protected bool m_sd;
        protected bool m_hd;
        protected bool m_long;
        protected bool m_lockBackButton;
        /// <summary>
        /// Destinations for queued log lines; with both false, logFlush drains and discards the
        /// queue.
        /// </summary>
        public static bool m_logScreen = false;
        public static bool m_logConsole = false;
        public static string m_log = "\n";
        /// <summary>
        /// Non-generic Queue shared by every thread that logs; every access locks its SyncRoot.
        /// </summary>
        public static Queue m_logQueue = new Queue();
        public string m_nick;
        public string m_last;
        public string m_login;
        public string m_password;
        /// <summary>
        /// User preferences default to on; sound and game option are overwritten from per-user
        /// files by readUser.
        /// </summary>
        protected bool m_remember = true;
        protected bool m_sound = true;
        protected bool m_gameOption = true;
        
        protected LGLocalizator m_localizator;
        protected LGEventManager m_manager;
        protected LGStorage m_storage;
        protected LGContact m_contact;
        protected LGSession m_session;
        protected LGBank m_bank;
        protected LGGameCenter m_gameCenter;
        protected LGSocial m_social;
        protected LGTracker m_tracker;
        protected LGNavigator m_navigator;
        protected LGModalManager m_modalmanager;
        protected LGThread m_thread;
        
        public static long now()
        {
            return m_timeNow;
        }
        
        public static LGApplication app()
        {
            return m_application;
        }
        public static LGRoot root()
        {
            return m_root;
        }
        
        /// <summary>
        /// Safe to call repeatedly: after the first successful call it only logs and returns. The
        /// root must be stored before start() runs, because start reads screen size and device
        /// class from root().
        /// </summary>
        public static void create(LGRoot root)
        {
            UnityEngine.Debug.Log("\nstart application\n\n");
            if(m_application != null)
                return;
            
            m_root = root;
            m_application = new LGApplication();
            app().start(1, 10);
        }
        
        /// <summary>
        /// Logs are flushed first so messages queued before teardown are still printed.
        /// </summary>
        public static void destroy(LGRoot root)
        {
            logFlush();
            UnityEngine.Debug.Log("\ndestroy application\n\n");
            if(m_application == null)
                return;
            
            app().destroy();
        }
        
        /// <summary>
        /// The time is stored even when no application exists yet, so now() stays current during
        /// startup.
        /// </summary>
        public static void update(long now)
        {
            m_timeNow = now;
            if(m_application == null)
                return;
            
            logFlush();
            m_application.update();
        }
        
        /// <summary>
        /// All identity strings and subsystems stay null until start() and onStart() fill them;
        /// calling accessors such as isEmulator before then dereferences null.
        /// </summary>
        public LGApplication()
        {
            m_uniqueName = "app";
            
            m_active = false;
            m_friend = null;
            m_device = null;
            m_os = null;
            m_vendor = null;
            
            m_name = null;
            m_project = null;
            m_platform = null;
            m_version = null;
            m_language = null;
            
            m_width = 0;
            m_height = 0;
            
            // Seeds both the shared clock and the base class's last-update time from the same
            // reading, so the first update interval is measured from construction.
            m_timeNow = m_timeLast = LGCommon.now();
            
            m_pad = false;
            m_phone = false;
            m_pc = false;
            m_ld = false;
            m_sd = false;
            m_hd = false;
            
            m_localizator = null;
            m_manager = null;
            m_storage = null;
            m_contact = null;
            m_session = null;
            m_bank = null;
            m_gameCenter = null;
            m_social = null;
            m_navigator = null;
            m_modalmanager = null;
        }

        /// <summary>
        /// Chooses a reverse-domain prefix from the project id set in start(): ids "46" and "47"
        /// map to their own prefixes, and every other id, including a null one before start, falls
        /// through to the default.
        /// </summary>
        public string companyPrefix
        {
            get
            {
                if(project() == "46")
                    return "org.dalroto";
                
                if(project() == "47")
                    return "ru.galvira.lg";
                
                return "ru.galvira";
            }
        }
        
        /// <summary>
        /// Phones get the 120-pixel image and every other device the 240-pixel one. The six random
        /// characters appended as a query string make each returned URL distinct; for example aid 5
        /// on a phone ends in "award_5_120.png?" followed by the random word.
        /// </summary>
        public string urlAward(int aid)
        {
            return app().isPhone() ? "http://img.gamecdn.example/apple/award/iphone/award_" + aid + "_120.png?" + LGCommon.getRndWord(6) : "http://img.gamecdn.example/apple/award/ipad/award_" + aid + "_240.png?" + LGCommon.getRndWord(6);
        }
        
        /// <summary>
        /// Same scheme as urlAward, applied to gift images.
        /// </summary>
        public string urlGift(int gid)
        {
            return app().isPhone() ? "http://img.gamecdn.example/apple/gift/iphone/gift_" + gid + "_120.png?" + LGCommon.getRndWord(6) : "http://img.gamecdn.example/apple/gift/ipad/gift_" + gid + "_240.png?" + LGCommon.getRndWord(6);
        }

        /// <summary>
        /// May be called from any thread; text is only queued here and is printed later by logFlush
        /// on the thread that runs update. This overload prefixes a newline, while the two-argument
        /// form writes "name: text" with no newline.
        /// </summary>
        public static void log(string text)
        {
            if(m_logQueue == null)
                return;
            
            lock (m_logQueue.SyncRoot)
            {
                m_logQueue.Enqueue("\n" + text);
            }
        }
        public static void log(string name, string text)
        {
            if(m_logQueue == null)
                return;
            
            lock (m_logQueue.SyncRoot)
            {
                m_logQueue.Enqueue(name + ": " + text);
            }
        }
        /// <summary>
        /// Drains the entire queue under the lock, so lines keep their enqueue order and a line
        /// logged from another thread during the flush waits until it ends.
        /// </summary>
        protected static void logFlush()
        {
            if(m_logQueue == null)
                return;
            
            lock (m_logQueue.SyncRoot)
            {
                string text = null;
                while(m_logQueue.Count > 0)
                {
                    text = (string)m_logQueue.Dequeue();
                    if(m_logConsole)
                        UnityEngine.Debug.Log(text);
                    if(m_logScreen)
                        LGVDebug.Log(text);
                }
            }
        }
        
        /// <summary>
        /// Needs app() to exist, because it reads the device flags captured in start(). Phones use
        /// the "phone" folder with no suffix, tablets use "tablet" with the "_tab" suffix, and PCs
        /// reuse the phone layout; a device with none of the three flags keeps the phone defaults
        /// set at the top.
        /// </summary>
        protected static void loadPathParts()
        {
            m_pathToImgPart1 = "phone";
            m_pathToImgPart2 = "sd";
            m_pathToImgPart3 = string.Empty;
            if(app().isPhone())
            {
                m_pathToImgPart1 = "phone";
                
                if(app().isLD())
                    m_pathToImgPart2 = "sd";
                else if(app().isSD())
                    m_pathToImgPart2 = "sd";
                else if(app().isHD())
                    m_pathToImgPart2 = "sd";
            }
            else if(app().isPad())
            {
                m_pathToImgPart1 = "tablet";
                m_pathToImgPart3 = "_tab";
                
                if(app().isLD())
                    m_pathToImgPart2 = "sd";
                else if(app().isSD())
                    m_pathToImgPart2 = "sd";
                else if(app().isHD())
                    m_pathToImgPart2 = "sd";
            }
            else if(app().isPc())
            {
                m_pathToImgPart1 = "phone";
                m_pathToImgPart2 = "sd";
                m_pathToImgPart3 = string.Empty;
            }
            
            // Set last, so every getPathTo* caller after the first reuses the cached parts.
            m_pathToImgReady = true;
        }
        
        public static string getPathToAtlas()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            // For a tablet this yields "Skins/tablet/sd/atlas/common_sd_atlas_tab"; for a phone,
            // "Skins/phone/sd/atlas/common_sd_atlas".
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToAtlas2()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common2_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToAtlas3()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common3_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToNardiAtlas()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/nardi_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToRusDeckAtlas()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/rus_deck_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToGameAtlas()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/game_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToBgAtlas()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            // Differs from getPathToAtlas only by the "_bg" piece before "_atlas", for example
            // "Skins/phone/sd/atlas/common_sd_bg_atlas".
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_bg_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToSliceAtlas()
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_slice_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }
        
        public static string getPathToImg(string name)
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            // Image names are appended without a device suffix, so a tablet request for "logo"
            // gives "Skins/tablet/sd/img/logo".
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/img/" + name;
        }
        
        public static string getPathToUniImg(string name)
        {
            if(!m_pathToImgReady)
                loadPathParts();
            
            // Returns the tablet SD folder for every device, so these images resolve the same
            // everywhere.
            return "Skins/tablet/sd/img/" + name;
        }
        
        public static string getPathToProjectsImg(string name)
        {
            return getPathToImg("projects/" + name);
        }
        
        public static string getPathToFlag(string name)
        {
            return getPathToImg("flags/" + name);
        }
        
        /// <summary>
        /// The folder depends on device class and aspect: a long phone gives
        /// "Prefab/phone/long/name", a wide tablet "Prefab/tablet/wide/name", and a PC always
        /// "Prefab/phone/long/name". A device with no class flag gets "Prefab/name".
        /// </summary>
        public static string getPathToPrefab(string name)
        {
            string url = "Prefab/";
            
            if(app().isPhone())
            {
                url += "phone/";
                
                if(app().isLong())
                    url += "long/";
                else
                    url += "wide/";
            }
            else if(app().isPad())
            {
                url += "tablet/";
                
                if(app().isLong())
                    url += "long/";
                else
                    url += "wide/";
            }
            else if(app().isPc())
            {
                url += "phone/long/";
            }
            
            return url + name;
        }
        
        public bool isActive()
        {
            return m_active;
        }
        
        /// <summary>
        /// Treats a desktop device type or an OS X system string as non-mobile.
        /// </summary>
        public bool isEmulator()
        {
            if(m_device.Contains("Desktop"))
                return true;
            
            if(m_os.Contains("OS X"))
                return true;
            return false;
        }
        
        public string friend()
        {
            return m_friend;
        }

        public string device()
        {
            return m_device;
        }

        public string os()
        {
            return m_os;
        }

        public string vendor()
        {
            return m_vendor;
        }

        public string name()
        {
            return m_name;
        }

        public string project()
        {
            return m_project;
        }

        public string platform()
        {
            return m_platform;
        }

        public string version()
        {
            return m_version;
        }

        public string language()
        {
            return m_language;
        }

        public bool isLanguage(string language)
        {
            return m_language == language;
        }
        
        /// <summary>
        /// Formats as "[device].[os].[name version]", for example "[Handheld Model Name].[Android
        /// OS ...].[nardi_and 1.00]".
        /// </summary>
        public string system()
        {
            return "[" + app().device() + "].[" + app().os() + "].[" + app().name() + " " + app().version() + "]";
        }
        
        public bool isPhone()
        {
            return m_phone;
        }
        public bool isPad()
        {
            return m_pad;
        }
        
        public bool isPc()
        {
            return m_pc;
        }
        
        public bool isLD()
        {
            return m_ld;
        }
        public bool isSD()
        {
            return m_sd;
        }
        public bool isHD()
        {
            return m_hd;
        }
        public bool isLong()
        {
            return m_long;
        }
        public int width()
        {
            return m_width;
        }
        public int height()
        {
            return m_height;
        }

        public int launchCount()
        {
            return m_launchCount;
        }
        
        public LGLocalizator localizator()
        {
            return m_localizator;
        }

        public LGEventManager manager()
        {
            return m_manager;
        }
        
        public LGStorage storage()
        {
            return m_storage;
        }
        public LGContact contact()
        {
            return m_contact;
        }

        public LGSession session()
        {
            return m_session;
        }

        public LGBank bank()
        {
            return m_bank;
        }
        
        public LGGameCenter gameCenter()
        {
            return m_gameCenter;
        }
        
        public LGSocial social()
        {
            return m_social;
        }

        public LGTracker tracker()
        {
            return m_tracker;
        }
        
        public LGNavigator navigator()
        {
            return m_navigator;
        }

        public LGModalManager modalmanager()
        {
            return m_modalmanager;
        }
        
        /// <summary>
        /// Only records the flag; code that handles the back button must check isBackButtonLock
        /// itself.
        /// </summary>
        public void lockBackButton()
        {
            m_lockBackButton = true;
        }

        public void unlockBackButton()
        {
            m_lockBackButton = false;
        }
        public bool isBackButtonLock()
        {
            return m_lockBackButton;
        }
        
        /// <summary>
        /// Releases subsystems in a fixed order, with UI (navigator, modal manager) first and the
        /// event manager and localizator last, so components torn down earlier can still reach
        /// them. Game center, social and tracker are only dropped along with the instance. Clearing
        /// m_application makes app() return null afterwards.
        /// </summary>
        protected override void onDestroy()
        {
            if(m_navigator != null)
            {
                m_navigator.destroy();
                m_navigator = null;
            }
            if(m_modalmanager != null)
            {
                m_modalmanager.destroy();
                m_modalmanager = null;
            }
            if(m_bank != null)
            {
                m_bank.destroy();
                m_bank = null;
            }
            if(m_storage != null)
            {
                m_storage.destroy();
                m_storage = null;
            }
            if(m_contact != null)
            {
                m_contact.destroy();
                m_contact = null;
            }
            if(m_session != null)
            {
                m_session.destroy();
                m_session = null;
            }
            
            if(m_manager != null)
            {
                m_manager.destroy();
                m_manager = null;
            }

            if(m_localizator != null)
            {
                m_localizator.destroy();
                m_localizator = null;
            }

            m_application = null;
        }
        
        /// <summary>
        /// Order matters. The base start must succeed first, identity and screen traits are
        /// captured before any subsystem exists, and the event manager is created before onStart
        /// and wake because onWake sends through it.
        /// </summary>
        public override bool start(long period, long delay)
        {
            if(!base.start(period, delay))
            {
                logMsg("start failed");
                return false;
            }
            
            logMsg("start...");
            
            // Removes the award and present directories at every start, so those downloads never
            // outlive one run.
            LGFile.deleteDir("awards/");
            LGFile.deleteDir("presents/");

            // Keeps the screen from dimming while the application runs.
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            
            m_friend = string.Empty;
            m_device = SystemInfo.deviceType + " " + SystemInfo.deviceModel + " " + SystemInfo.deviceName;
            m_os = SystemInfo.operatingSystem;
            m_vendor = SystemInfo.deviceUniqueIdentifier;
            m_language = Application.systemLanguage.ToString();
            // Only Russian maps to "ru"; every other system language is treated as English.
            if(m_language == "Russian")
                m_language = "ru";
            else
                m_language = "en";
            
            logMsg("device " + m_device);
            logMsg("os " + m_os);
            logMsg("vendor " + m_vendor);
            logMsg("language " + m_language);

            // Gives each runtime its own version, name, project id and platform string. Editor and
            // web players share the identity of the matching standalone player, and any unlisted
            // runtime falls back to the OS X identity.
            switch(Application.platform)
            {
                case RuntimePlatform.Android:
                    m_version = "1.00";
                    m_name = "nardi_and";
                    m_project = "47";
                    m_platform = platformAndroid;
                    break;
                    
                case RuntimePlatform.IPhonePlayer:
                    m_version = "2.05";
                    m_name = "nardi";
                    m_project = "42";
                    m_platform = platformIos;
                    break;
                    
                case RuntimePlatform.WP8Player:
                    m_version = "1.00";
                    m_name = "nardi_wph";
                    m_project = "48";
                    m_platform = platformWinphone;
                    break;
                    
                case RuntimePlatform.BB10Player:
                    m_version = "1.00";
                    m_name = "nardi_blb";
                    m_project = "49";
                    m_platform = platformBlackberry;
                    break;
                    
                case RuntimePlatform.OSXPlayer:
                    m_version = "1.00";
                    m_name = "nardi_unity_osx";
                    m_project = "50";
                    m_platform = platformOsx;
                    break;
                    
                case RuntimePlatform.WindowsPlayer:
                    m_version = "1.00";
                    m_name = "nardi_unity_win";
                    m_project = "44";
                    m_platform = platformWindows;
                    break;
                    
                case RuntimePlatform.OSXEditor:
                    m_version = "1.00";
                    m_name = "nardi_unity_osx";
                    m_project = "50";
                    m_platform = platformOsx;
                    break;
                case RuntimePlatform.OSXWebPlayer:
                    m_version = "1.00";
                    m_name = "nardi_unity_osx";
                    m_project = "50";
                    m_platform = platformOsx;
                    break;
                case RuntimePlatform.WindowsEditor:
                    m_version = "1.00";
                    m_name = "nardi_unity_win";
                    m_project = "44";
                    m_platform = platformWindows;
                    break;
                case RuntimePlatform.WindowsWebPlayer:
                    m_version = "1.00";
                    m_name = "nardi_unity_win";
                    m_project = "44";
                    m_platform = platformWindows;
                    break;
                default:
                    m_version = "1.00";
                    m_name = "nardi_unity_osx";
                    m_project = "50";
                    m_platform = platformOsx;
                    break;
            }

            logMsg("project " + m_name + "/" + m_project);
            logMsg("version " + m_version);
            
            // Screen size and device class come from the root object, not from Unity's Screen, so
            // LGRoot decides what counts as phone, pad or PC and which density applies.
            m_width = root().width();
            m_height = root().height();
            m_pad = root().isPad();
            m_phone = root().isPhone();
            m_pc = root().isPc();
            m_ld = root().isLD();
            m_sd = root().isSD();
            m_hd = root().isHD();
            if(m_phone)
                logMsg("for phone");
            else if(m_pad)
                logMsg("for pad");
            else if(m_pc)
                logMsg("for pc");
            if(m_ld)
                logMsg("resolution ld");
            else if(m_sd)
                logMsg("fresolution sd");
            else if(m_hd)
                logMsg("resolution hd");
            m_long = root().isLong();
            if(m_long)
                logMsg("device is long");
            else
                logMsg("device is short");
            
            
            m_lockBackButton = false;
            
            // Created and started here, before onStart, so that subsystems built there and the
            // wake event sent by onWake have a running dispatcher.
            m_manager = new LGEventManager();
            m_manager.create();
            m_manager.start(10);
            
            m_active = true;
            onStart();

            wake();

            logMsg("start ok");
            
            return true;
        }
        
        /// <summary>
        /// Virtual so a derived application can build its own set. onUpdate, wake and sleep assume
        /// that storage, contact, session, navigator, modal manager, game center and tracker are
        /// all non-null afterwards. The bank is constructed but not created here.
        /// </summary>
        public virtual void onStart()
        {
            m_localizator = new LGLocalizator();
            m_localizator.create();

            m_storage = new LGStorage();
            m_storage.create();
            
            m_contact = new LGContact();
            m_contact.create();

            m_session = new LGSession();
            m_session.create();
            
           m_bank = new LGBank();
            
            m_gameCenter = new LGGameCenter();
            m_gameCenter.initGameCenter();
            
            m_social = new LGSocial();
            m_social.start();

            m_tracker = new LGTracker();
            m_tracker.gaTrackInit();
            
            m_navigator = new LGNavigator();
            m_navigator.create();

            m_modalmanager = new LGModalManager();
            m_modalmanager.create();
            
           // Schedules the periodic event named "zxcv" and routes it to onEvent, which is empty
           // here so derived classes can override it.
           eventSchedule("zxcv", 0, 5000, 1000, this);
            eventSign("zxcv", onEvent);

            // Session open and close drive the launch counter and the scene resets in the handlers
            // below.
            eventSign(LGSession.eventOpen, onSessionOpen);
            eventSign(LGSession.eventClose, onSessionClose);
        }

        /// <summary>
        /// Removes every event subscription before the base teardown, so no handler fires on a
        /// half-destroyed application.
        /// </summary>
        public override void destroy()
        {
            eventUnsignAll();
            
            base.destroy();
        }
        
        public virtual void onEvent(object o)
        {
        }
        
        /// <summary>
        /// Runs once at the end of start and again on every resume. It starts clearing the BestHTTP
        /// cache, marks the application active, resumes base updates and announces the wake. The
        /// game center auth handler is signed on each wake and removes itself on first delivery, so
        /// it behaves as a one-shot per wake.
        /// </summary>
        public void wake()
        {
            logMsg("wake...");
            
            BestHTTP.Caching.HTTPCacheService.BeginClear();
            
            m_active = true;
            resume();
            
            onWake();
            
            eventSign(LGGameCenter.eventGameCenterAuth, onGameCenterAuth);

            m_gameCenter.wake();
            
            m_tracker.gaTrackLaunch();
            
            logMsg("wake ok");
        }
        
        private void onGameCenterAuth(LGEvent e)
        {
            eventUnsign(LGGameCenter.eventGameCenterAuth, onGameCenterAuth);
        }
        
        public virtual void onWake()
        {
            m_manager.eventSend(LGEvent.lgEvent(eventWake, 0, this, this));
        }
        
        /// <summary>
        /// The sleep event goes out while m_active is still true; only then is the application
        /// marked inactive, base updates paused and the game center put to sleep.
        /// </summary>
        public void sleep()
        {
            logMsg("sleep...");
            
            eventSend(eventSleep, this, 0);
            
            m_active = false;
            onSleep();
            pause();

            m_gameCenter.sleep();
            
            logMsg("sleep ok");
        }

        public virtual void onSleep()
        {
        }

        /// <summary>
        /// Returns an empty string rather than null while the game center is missing or not yet
        /// initialised, so callers can concatenate the result directly.
        /// </summary>
        public string gcId()
        {
            if(gameCenter() == null)
                return string.Empty;
            
            if(!gameCenter().isInit())
                return string.Empty;
            
            return gameCenter().playerId();
        }
        
        /// <summary>
        /// Ticks the event manager first so events queued this frame are dispatched before the
        /// other subsystems update. Every subsystem listed must exist, so this needs onStart to
        /// have completed.
        /// </summary>
        protected override void onUpdate(long now)
        {
            m_manager.update();
            m_storage.update();
            m_contact.update();
            m_session.update();
            m_navigator.update();
            m_modalmanager.update();
        }

        /// <summary>
        /// The count is stored per app version and per user id. For version "2.05" and user 7 the
        /// file is "userData2.05/7/launchCount"; a stored "3" becomes 4 and is saved back. A
        /// missing file starts from 0, so the first session records 1, and a version change
        /// restarts the count.
        /// </summary>
        protected void onSessionOpen(LGEvent e)
        {
            LGFileString countFile = new LGFileString();
            if (countFile.load("userData" + m_version + "/" + SELSALIO.Models.LGMUser.lgMe().m_id + "/launchCount"))
            {
                string countStr = countFile.contentString();
                m_launchCount = LGCommon.stringToInt(countStr);
            }
            else
            {
                m_launchCount = 0;
            }
            m_launchCount += 1;
            countFile.contentStringSet(m_launchCount.ToString());
            countFile.save("userData" + m_version + "/" + SELSALIO.Models.LGMUser.lgMe().m_id + "/launchCount");

            // Reopens the contact store for the logged-in user and requests its info.
            m_contact.reopen(SELSALIO.Models.LGMUser.lgMe().m_id, true);
            m_contact.info();
        }
        /// <summary>
        /// A normal close pops back to the entry scene. An error close pops to the last-logon or
        /// entry scene and pushes the fatal scene on top. In both cases the contact store is closed
        /// afterwards.
        /// </summary>
        protected void onSessionClose(LGEvent e)
        {
            if(!e.isError())
            {
                string[] sceneList = { "LGSEnter" };
                
                app().navigator().scenePopTo(sceneList);
            }
            else
            {
                log("<color=#FFFF00>!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
                log("<color=#FFFF00>Fatal</color>");
                log("<color=#FFFF00>!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!</color>");
                
                string[] sceneList = { "LGSLogonLast", "LGSEnter" };
                
                app().navigator().scenePopToAndPush(sceneList, "LGSFatal");
            }
m_contact.close();
        }
        
        public bool remember()
        {
            return m_remember;
        }
        public void setRemember(bool r)
        {
            m_remember = r;
        }

        /// <summary>
        /// Re-reads the stored file on every call, so the value reflects the current session's user
        /// rather than whatever was cached.
        /// </summary>
        public bool sound()
        {
            readUser();
            return m_sound;
        }
        public void setSound(bool r)
        {
            m_sound = r;
            
            saveUser();
        }
        /// <summary>
        /// Files are keyed by session id, for example "userData/user12/sound". A stored "1" means
        /// disabled, and any value that does not convert to 1, including an unreadable file, leaves
        /// the option enabled.
        /// </summary>
        public void readUser()
        {
            string key = "userData/user" + (app().session().id()) + "/sound";
            LGFileString vf = new LGFileString();
            vf.load(key);
            string value = vf.contentString();
            m_sound = LGCommon.stringToInt(value) == 1 ? false : true;
     
            key = "userData/user" + (app().session().id()) + "/option";
            vf = new LGFileString();
            vf.load(key);
            value = vf.contentString();
            m_gameOption = LGCommon.stringToInt(value) == 1 ? false : true;
        }
        /// <summary>
        /// Writes the inverted form readUser expects: "0" for enabled and "1" for disabled. Both
        /// files are rewritten whichever setting changed.
        /// </summary>
        public void saveUser()
        {
            string key = "userData/user" + (app().session().id()) + "/sound";
            LGFileString vf = new LGFileString();
            vf.contentStringSet(m_sound ? "0" : "1");
            vf.save(key);
            
            key = "userData/user" + (app().session().id()) + "/option";
            vf = new LGFileString();
            vf.contentStringSet(m_gameOption ? "0" : "1");
            vf.save(key);
            
        }
        public bool gameOption()
        {
            readUser();
            return m_gameOption;
        }
        public void setGameOption(bool r)
        {
            m_gameOption = r;
            
            saveUser();
        }
    }
}
