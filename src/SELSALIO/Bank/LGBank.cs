/*
 * Runs in-app purchases for the game. It fetches the product list from a payment server and
 * matches paid items with store data from UM_InAppPurchaseManager. It sends purchase receipts and
 * free-reward claims to the server and reports results through named events. The usual chain is
 * getStore, then onGetItemIds, then requestProductData, then onReceiveProductData or
 * onErrorProductData, which send LGEventBankLoaded. onReceiveProductData then runs
 * restorePurchases once. Purchases go from buyFeature through OnPurchaseFinished to a
 * check_receipt request answered in onCheckReceipt, with m_storeItems, m_currentProduct and the
 * m_consume and m_restore flags shared across these steps.
 */
using System.Collections;
using UnityEngine;
using System.Timers;
using System;
using SELSALIO.Common;
using SELSALIO.Common.Http;
using SELSALIO.Common.File;
using SELSALIO.Common.Events;
using SELSALIO.Session;
using SELSALIO.Models;


namespace SELSALIO.Bank
{
    public class LGBank : LGObject
    {
        /// <summary>
        /// Product id of the server request in flight. It is set before each check_receipt or
        /// add_free_points call and cleared when the reply is handled, and onCheckReceipt does
        /// nothing while it is null. There is only one slot, so a request started before the
        /// previous reply arrives overwrites it.
        /// </summary>
        private string m_currentProduct;
        private string m_currentReceipt;
        /// <summary>
        /// Session taken from the application in the constructor. It supplies the key added to
        /// every request and sends them via urlSend.
        /// </summary>
        private LGSession m_session;
        private string m_project;
        /// <summary>
        /// Payment-system code chosen from Application.platform in the constructor. It stays empty
        /// on other platforms and is appended as p_system to each server URL and receipt body.
        /// </summary>
        private string m_platform;
        public string m_urlWallFB;
        public string m_urlWallVK;
        public string m_urlReview;
        
        private string m_pathGetItemsList; 
        private string m_pathCheckReceipt; 
        private string m_pathAddFreePoints;

        /// <summary>
        /// Purchase cache kept in the file "userData/purchases". restorePurchases resends only its
        /// first node as a receipt.
        /// </summary>
        private LGFileData m_lastPurchases;
        /// <summary>
        /// Set to false in the constructor, so the test=1 and info.test branches run only if this
        /// value is changed.
        /// </summary>
        private bool m_isSandbox;
        /// <summary>
        /// While true, the next OnPurchaseFinished call only clears it and returns. onCheckReceipt
        /// sets it right before asking the Android billing manager to consume a product, and
        /// buyFeature clears it after starting a purchase.
        /// </summary>
        private bool m_consume;
        /// <summary>
        /// Makes OnPurchaseFinished process a result even when isSuccess is false. restorePurchases
        /// sets it for each rebuilt Android result, and OnPurchaseFinished clears it.
        /// </summary>
        private bool m_restore;

        private ArrayList m_purchasableObjects = new ArrayList();
        /// <summary>
        /// Holds two tables keyed by item id: "Consumables" for type 12 items and "Frees" for free
        /// offers. onGetItemIds rebuilds both. The handlers that cast these entries need that to
        /// have run first, because before it the lookups return null.
        /// </summary>
        private Hashtable m_storeItems = new Hashtable();

		/// <summary>
		/// Lets restorePurchases run its body once per instance. It is set to false on the first
		/// call, so later store loads skip the restore.
		/// </summary>
		private bool m_needRestore = true;



        /// <summary>
        /// Sets up the platform code, server paths, purchase callbacks, event subscriptions and the
        /// purchase cache. getStore and the other request methods depend on the session and paths
        /// set here.
        /// </summary>
        public LGBank()
        {
            m_uniqueName = "bank";

            m_platform = string.Empty;
            // Each supported platform maps to a payment-system code. Android also subscribes to
            // the billing manager's consumed event.
            switch (Application.platform)
            {
                case RuntimePlatform.Android: 
                    m_platform = "google_u";
                    AndroidInAppPurchaseManager.ActionProductConsumed+= OnProductConsumed;	

                    break;
                case RuntimePlatform.IPhonePlayer:
                    m_platform = "itunes_u";
                    break;
                case RuntimePlatform.OSXEditor:
                    m_platform = "itunes_u";
                    break;
                case RuntimePlatform.OSXPlayer: 
                    m_platform = "itunes_u";
                    break;
                case RuntimePlatform.WP8Player:
                    m_platform = "windows";
                    break;
            }

            m_project = LGApplication.app().project();

            // An unsupported platform is only logged. Construction goes on, and the request URLs
            // below end with an empty p_system.
            if (m_platform == string.Empty)
            {
                LGApplication.log("Bank Not Available - unsupported platform");

                // не поддерживается данная платформа
            }


			m_session = LGApplication.app().session();

            // Each path carries its command and p_system. Callers append key, lang, project,
            // vendor code and, in sandbox, test=1 before sending.
            m_pathGetItemsList = "https://ps.example/cgi-bin/payment.cgi?cm=get_list&p_system=" + m_platform; 
            m_pathCheckReceipt = "https://ps.example/cgi-bin/payment.cgi?cm=check_receipt&p_system=" + m_platform; 
            m_pathAddFreePoints = "https://ps.example/cgi-bin/payment.cgi?cm=add_free_points&p_system=" + m_platform;

			m_isSandbox = false;

            // Init callbacks
            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += OnPurchaseFinished;
            // OnGetStoreFinished turns the billing-connect result into LGEventReceiveProductData
            // or LGEventErrorProductData. The two subscriptions below route those events to
            // onReceiveProductData and onErrorProductData.
            UM_InAppPurchaseManager.OnBillingConnectFinishedAction += OnGetStoreFinished;



            LGApplication.app().manager().eventSign(this, "LGEventReceiveProductData", onReceiveProductData);
            LGApplication.app().manager().eventSign(this, "LGEventErrorProductData", onErrorProductData);


            // кеш покупок пользователя
            m_lastPurchases = new LGFileData();
            // If the cache file cannot be loaded, an empty "Purchases" data set is created and
            // saved. contentData() then has a root with zero nodes, which restorePurchases treats
            // as nothing to resend.
            if (! m_lastPurchases.load("userData/purchases"))
            {
                LGData data = new LGData("Purchases");
                m_lastPurchases.contentDataSet(data);
                m_lastPurchases.save("userData/purchases");
            }
        }


        public bool isStoreAvailable()
        {
            return false;
        }

        // отправляет запрос на сервер на список доступных покупок
        public void getStore()
        {
            // шлем запрос в сеть
            LGApplication.log("LGBank get list");

            // The get_list query carries session key, language, project and vendor code, plus
            // test=1 in sandbox. The reply goes to onGetItemIds.
            string url = m_pathGetItemsList;
            url += "&key=" + m_session.key();
            url += "&lang=" + LGApplication.app().language();
            url += "&project=" + m_project;
            url += "&code=" + LGApplication.app().vendor();
            
            if (m_isSandbox) {
                url += "&test=1";
            }

            m_session.urlSend(url, onGetItemIds);
        }


        // пришло от сервера список доступных покупок
        private void onGetItemIds(LGEvent e)
        {
	        LGApplication.log("LGBank onGetStoreItems");

            // On a failed request, LGEventBankLoaded goes out with an empty list and 1 as its last
            // argument. The store tables keep whatever they held before.
            if (e.isError())
            {
	            LGApplication.log("LGBank onGetStoreItems error");

                LGApplication.app().manager().eventSend("LGEventBankLoaded", new ArrayList(), 1);

                return;
            }

            var httpData = e.m_data as LGHttpData;
            var json = httpData.responseData();

            // запросить инфу о покупках в магазине

            int count;
            LGData node;
            ArrayList productIds = new ArrayList();

            Hashtable consumables = new Hashtable();
            Hashtable frees = new Hashtable();

            // Both tables are replaced on every load, so items the server drops disappear from
            // later lists.
            m_storeItems.Clear();
            m_storeItems.Add("Consumables", consumables);
            m_storeItems.Add("Frees", frees);

            // сохранить покупки в кеше для выполнения после запроса
            for (count = 0; count < json.nodeCount(); count++)
            {
                // Each node of the reply becomes an LGMBuy. Hashtable.Add throws on a repeated id,
                // which would stop this loop and skip requestProductData.
                node = json.node(count);

                LGMBuy buy = new LGMBuy();

                // id item
                buy.m_id = node.attrInt("id");
                // image name
                buy.m_icon = node.attrStr("icon");
                // product id on client
                buy.m_productId = node.attrStr("product_id");
                // описание щас трактуется как информационное
                buy.m_title = LGCommon.urlDecode(node.attrStr("title"));
                // покупка открывается только когда баланс меньше этой цены в коп.
                buy.m_price = node.attrInt("price") / 100;
                // сумма начисления в коп.
                buy.m_amount = node.attrInt("amount");
                // сколько раз можно совершить покупку (0-неограничено)
                buy.m_availableCount = node.attrInt("available");
                // тип покупки 1-бесплатная 0-платная 12-прямая покупка
                buy.m_type = node.attrInt("type");
                // дата начала доступности данного продукта бесплатного (обычно бесплатные счета)
                buy.m_begin = node.attrInt("date_begin");
                // дата окончания доступности данного продукта бесплатного (обычно бесплатные счета)
                buy.m_end = node.attrInt("date_end");

                // info data
                buy.m_info = node.node("info");

                if (buy.m_type == 1)
                {
                    // A type 1 offer is available only when next_buy is 0 and min_balance exceeds
                    // the session balance. For example, min_balance 500 with balance 300 gives
                    // true, while balance 600 gives false.
                    if (buy.m_info.attrInt("next_buy") == 0 &&      // 0-разрешено брать, 1-запрещено
                        buy.m_info.attrInt("min_balance") > LGApplication.app().session().balance())
                    {
                        buy.m_available = true;
                    }
                    else
                    {
                        buy.m_available = false;
                    }

                    // For product id "10003", availability is forced to true. The item is listed
                    // only after more than 7 launches and when the per-user review file under the
                    // app version does not hold "1". Its decoded info.url is stored in m_urlReview
                    // either way.
                    if (node.attrStr("product_id") == "10003")
                    {
                        bool reviewed = false;
                        var d = new LGFileString();
                        if (d.load("userData" + LGApplication.app().version() + "/" + LGMUser.lgMe().m_id.ToString() + "/review"))
                        {
                            string val = d.contentString();
                            reviewed = val == "1";
                        }
                        buy.m_available = true;

                        if (LGApplication.app().launchCount() > 7 && reviewed == false)
                        {
                            frees.Add(buy.m_id, buy);
                        }
                        m_urlReview = LGCommon.urlDecode(node.attrStr("info.url"));
                    }
                    else
                    {
                        frees.Add(buy.m_id, buy);
                    }
                }
                else if (buy.m_type == 5)
                {
                    // Types 5 and 6 are always available. They store their decoded info url in
                    // m_urlWallFB and m_urlWallVK respectively before being added to the frees
                    // table.
                    buy.m_available = true;

                    m_urlWallFB = LGCommon.urlDecode(buy.m_info.attrStr("url"));
                    
                    frees.Add(buy.m_id, buy);
                }
                else if (buy.m_type == 6)
                {
                    buy.m_available = true;

                    m_urlWallVK = LGCommon.urlDecode(buy.m_info.attrStr("url"));

                    frees.Add(buy.m_id, buy);
                }
                else if (buy.m_type == 7)
                {
                    // по интересам и просто подписаться
                    buy.m_available = true;
                    
                    frees.Add(buy.m_id, buy);
                }
                else if (buy.m_type == 8)
                {
                    // проголосовать
                    buy.m_available = true;
                }
                else if (buy.m_type == 9)
                {
                    // приглашения друзьям
                    buy.m_available = true;
                }
                else if (buy.m_type == 12 )
                {
                    // Paid items stay unavailable until onReceiveProductData finds them in the
                    // store data. Their product ids are collected for requestProductData.
                    buy.m_available = false;

                    consumables.Add(buy.m_id, buy);

                    productIds.Add(node.attrStr("product_id"));
                }
            }

            // The collected ids are passed on even when the list is empty.
            requestProductData(productIds);
        }


        /// <summary>
        /// In the emulator, or when the purchase manager is already initialised,
        /// onReceiveProductData is called directly and matches against the existing product
        /// settings; ids is not used then. Otherwise the settings list is rebuilt with one product
        /// per id, with the platform-specific id field set, and Init is called. The billing-connect
        /// callback then raises the event that reaches onReceiveProductData or onErrorProductData.
        /// </summary>
        private void requestProductData(ArrayList ids)
        {
            if (LGApplication.app().isEmulator())
            {
                onReceiveProductData(null);

                return;
            }

			if (SA_Singleton<UM_InAppPurchaseManager>.Instance.IsInited) {
                onReceiveProductData(null);

                return;
            }

            // Clearing first makes the settings list match exactly the ids of this load.
            UltimateMobileSettings.Instance.InAppProducts.Clear();
            foreach(string productId in ids) {
                UM_InAppProduct p = new UM_InAppProduct();
                p.id = productId;
                switch (Application.platform)
                {
                    case RuntimePlatform.Android: 
                        p.AndroidId = productId;
                        break;
                    case RuntimePlatform.IPhonePlayer:
                        p.IOSId = productId;
                        break;
                    case RuntimePlatform.OSXEditor:
                        p.IOSId = productId;
                        break;
                    case RuntimePlatform.OSXPlayer: 
                        p.IOSId = productId;
                        break;
                    case RuntimePlatform.WP8Player:
                        p.WP8Id = productId;
                        break;
                }

                UltimateMobileSettings.Instance.InAppProducts.Add(p);
            }

            SA_Singleton<UM_InAppPurchaseManager>.Instance.Init();
        }

        /// <summary>
        /// Copies store title, description, price and currency into matching consumables and marks
        /// them available. It then sends the visible list and starts restorePurchases. The event
        /// argument is not read, so the direct calls with null from requestProductData behave the
        /// same.
        /// </summary>
        private void onReceiveProductData(LGEvent e)
        {
            foreach(UM_InAppProduct p in UltimateMobileSettings.Instance.InAppProducts)
            {
                UM_InAppProductTemplate template = p.template;

                // получить соответствующий Item от сервера
                foreach(LGMBuy buy in (m_storeItems["Consumables"] as Hashtable).Values)
                {
                    // The table is keyed by item id, but matching is by product id, so all values
                    // are scanned and the first match wins.
                    if(buy.m_productId == template.id)
                    {
                        buy.m_title = template.title;
                        // искать скобку 
                        if (buy.m_title.Contains("("))
                        {
                            // Drops the bracketed tail and the character before it. For "100 Coins
                            // (My Game)", '(' is at index 10, so Remove(9) leaves "100 Coins".
                            buy.m_title = buy.m_title.Remove(buy.m_title.IndexOf('(') - 1);
                        }

                        buy.m_description = template.description;
                        buy.m_available = true;
                        if (Application.platform == RuntimePlatform.Android) {
                            // Android prices come in micro-units, so 990000 becomes 0.99.
                            buy.m_price = p.AndroidTemplate.PriceAmountMicros / 1000000.0;
                            buy.m_currency = p.AndroidTemplate.PriceCurrencyCode;
                        } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                            buy.m_price = LGCommon.stringToDouble(template.price);
                            buy.m_currency = p.IOSTemplate.CurrencyCode;
                        } else if (Application.platform == RuntimePlatform.WP8Player) {
                            // The WP8 price string is split at its last space into amount and
                            // currency. For "1 299 RUB" the amount part is "1 299"; removing
                            // ordinary and non-breaking spaces gives "1299", and the currency
                            // becomes "RUB".
                            string price_str = template.price.Remove(template.price.LastIndexOf(' '));
                            while (price_str.IndexOf(' ') > -1) {
                                price_str = price_str.Replace(((char)(160)).ToString(), string.Empty).Replace(" ", string.Empty);
                            }

                            buy.m_price = LGCommon.stringToDouble(price_str);
                            buy.m_currency = template.price.Substring(template.price.LastIndexOf(' ') + 1);
                        }

                        break;
                    }
                }
            }

            // создаем список всех доступных покупок для магазина
            var list = new ArrayList();
            // All frees are listed regardless of m_available, but consumables are listed only
            // after store data has marked them available.
            foreach(LGMBuy buy in (m_storeItems["Frees"] as Hashtable).Values) {
                list.Add(buy);
            }
            foreach(LGMBuy buy in (m_storeItems["Consumables"] as Hashtable).Values) {
                if (buy.m_available) {
                    list.Add(buy);
                }
            }

            // послать список для магазина на отображение
            eventSend("LGEventBankLoaded", list, 0);

            // Restore runs after the list is sent, so the store is shown before any pending
            // receipt is resent.
            restorePurchases();
        }

        /// <summary>
        /// Calls eventUnschedule for LGEventBankLoaded, the event this object sends when the store
        /// list is ready.
        /// </summary>
        public void stopLoading()
        {
            eventUnschedule("LGEventBankLoaded");
        }

        /// <summary>
        /// On Android, replays purchases that the inventory still reports as owned, then resends
        /// the first receipt in the purchase cache. The early return and the flag below make this
        /// happen once per instance.
        /// </summary>
        private void restorePurchases()
        {
            if (!m_needRestore) {
                return;
            }

            m_needRestore = false;

            logMsg("checkRestorePurchases");

            switch (Application.platform)
            {
                case RuntimePlatform.Android: 
                    // Each consumable still reported as purchased is passed to OnPurchaseFinished
                    // with a result built here, carrying the inventory's purchase details.
                    // m_restore is set so that this result is processed whatever isSuccess
                    // reports.
                    foreach(LGMBuy buy in (m_storeItems["Consumables"] as Hashtable).Values)
                    {
                        if(SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.IsProductPurchased(buy.m_productId)) {
                            logMsg("completing purchase " + buy.m_productId);
                            UM_PurchaseResult result = new UM_PurchaseResult();
                            result.product = new UM_InAppProduct();
                            result.product.id = buy.m_productId;
                            result.Google_PurchaseInfo = SA_Singleton<AndroidInAppPurchaseManager>.Instance.Inventory.GetPurchaseDetails(buy.m_productId);
                            m_restore = true;
                            OnPurchaseFinished(result);
                        }
                    }

                    break;
                case RuntimePlatform.IPhonePlayer:
                    break;
                case RuntimePlatform.OSXEditor:
                    break;
                case RuntimePlatform.OSXPlayer: 
                    break;
                case RuntimePlatform.WP8Player:
                    break;
            }


            if(m_lastPurchases == null)
            {
                return;
            }
            // Only the first cached node is resent. Its name serves as the product id and the node
            // itself as the receipt.
            if (m_lastPurchases.contentData().nodeCount() == 0)
            {
                return;
            }

            string id = m_lastPurchases.contentData().node(0).name();

            // данные (пока без дополнительной инфы, она просто по названию лежит в узле новой data)
            LGData receipt = m_lastPurchases.contentData().node(0);

            restorePurchase(id, receipt);
        }

        /// <summary>
        /// Sends a check_receipt request for a given receipt node, with the same URL query and info
        /// block that OnPurchaseFinished builds. It sets m_currentProduct to name so that
        /// onCheckReceipt handles the reply.
        /// </summary>
        public void restorePurchase(string name, LGData receipt)
        {
            LGData rcpt = receipt;

            m_currentProduct = name;

            // шлем запрос в сервер
            string url = m_pathCheckReceipt;
            url += "&key=" + m_session.key();
            url += "&lang=" + LGApplication.app().language();
            url += "&project=" + m_project;
            url += "&code=" + LGApplication.app().vendor();
            
            if (m_isSandbox) {
                url += "&test=1";
            }

            // The body is a "data" root with an "info" child carrying key, project, command and
            // p_system, followed by the receipt node.
            LGData p = new LGData("data");
            p.nodeAdd("info");
            p.attrAdd("info.key", m_session.key());
            p.attrAdd("info.project", m_project);
            p.attrAdd("info.cm", "check_receipt");
            p.attrAdd("info.p_system", m_platform);

            if (m_isSandbox) {
                p.attrAdd("info.test", "1");
            }

            p.nodeAdd(rcpt);

            m_session.urlSend(url, p, onCheckReceipt);
        }

        /// <summary>
        /// Used when the store connection fails. Only available free offers are sent, consumables
        /// are left out because they are still unavailable, and restorePurchases is not run on this
        /// path.
        /// </summary>
        private void onErrorProductData(LGEvent e)
        {
            var list = new ArrayList();
            foreach(LGMBuy buy in (m_storeItems["Frees"] as Hashtable).Values) {
                if (buy.m_available) {
                    list.Add(buy);
                }
            }

            eventSend("LGEventBankLoaded", list, 0);
        }
        
        public void getStoreIfNecessary()
        {
        }
        
        public void getReview()
        {
        }

        public ArrayList productsInStore()
        {
            return m_purchasableObjects;
        }

        /// <summary>
        /// Shows the wait dialog and starts a store purchase of featureId; the result arrives in
        /// OnPurchaseFinished, which hides the dialog. If the game center is not initialised, its
        /// m_skip flag is set first. m_consume is cleared afterwards so that a pending consume
        /// cannot swallow the purchase result.
        /// </summary>
        public void buyFeature(string featureId)
        {
            logMsg("Buy Feature " + featureId);

            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            
            if (!LGApplication.app().gameCenter().isInit()) {
                LGApplication.app().gameCenter().m_skip = true;
            }

            SA_Singleton<UM_InAppPurchaseManager>.Instance.Purchase(featureId);

            m_consume = false;
        }
        
        /// <summary>
        /// Claims a free offer by sending add_free_points with free_product_id. featureId is kept
        /// in m_currentProduct so that onGetPoints can find the offer for tracking, and the wait
        /// dialog stays up until onGetPoints hides it.
        /// </summary>
        public void getFeature(string featureId)
        {
            m_currentProduct = featureId;

            string url = m_pathAddFreePoints;
            url += "&free_product_id=" + featureId;
            url += "&key=" + m_session.key();
            url += "&lang=" + LGApplication.app().language();
            url += "&project=" + m_project;
            url += "&code=" + LGApplication.app().vendor();
            
            if (m_isSandbox) {
                url += "&test=1";
            }

            m_session.urlSend(url, onGetPoints);

            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        }

        private void onGetPoints(LGEvent e)
        {
            // The wait dialog shown by the caller is hidden first, on success and on error alike.
            LGApplication.app().modalmanager().modalWaitHide(true);

	        logMsg("LGBank onGetPoints");

            if (e.isError())
            {
	            logMsg("LGBank onGetPoints error");
                
                LGApplication.app().manager().eventSend("LGEventBankLoaded", new ArrayList(), 1);

                return;
            }

            var httpData = e.m_data as LGHttpData;
            var json = httpData.responseData();

	        // An "ok" root means the server credited the offer: listeners get
	        // LGEventBankGetPointsOk and the balance is reloaded.
	        if (json.name() == "ok")
	        {
		        // отправить событие обновить баланс
                LGApplication.app().manager().eventSend(this, "LGEventBankGetPointsOk", this, 0);

                // обновим загрузим баланс
                m_session.balance(true);

		        // начислили баллы за просмотренное видио
                logMsg("Free item purchase successful!!!");

                LGMBuy b = null;
                // Frees are keyed by item id, so the offer is found by scanning for the product id
                // held in m_currentProduct. With no match, no tracking call is made.
                foreach (LGMBuy buy in (m_storeItems["Frees"] as Hashtable).Values) {
                    if (buy.m_productId == m_currentProduct) {
                        b = buy;
                        break;
                    }
                }

                m_currentProduct = null;
                
                if (b != null) {
                    LGApplication.app().tracker().gaTrackBuy("buy_free", string.Empty, b.m_title, b.purchase(), b.m_currency, b.m_price.ToString(), b.m_amount.ToString(), 0);
                }
            }
	        else
	        {
                // Any other reply clears m_currentProduct, except when its code attribute is 4, in
                // which case the id is kept.
                if (json.attrInt("code") != 4) {
                    logMsg("Free item was not purchased");

                    m_currentProduct = null;
                }
		        // битый запрос или данные не распознаны (провал проверки подписи)
	        }
        }
        
        /// <summary>
        /// First step of a wall-post offer. It sends the same add_free_points request as
        /// getFeature, but the reply goes to onPostVK, which reads the post details.
        /// </summary>
        public void postVK(string featureId)
        {
            m_currentProduct = featureId;

            string url = m_pathAddFreePoints;
            url += "&free_product_id=" + featureId;
            url += "&key=" + m_session.key();
            url += "&lang=" + LGApplication.app().language();
            url += "&project=" + m_project;
            url += "&code=" + LGApplication.app().vendor();
            
            if (m_isSandbox) {
                url += "&test=1";
            }

            m_session.urlSend(url, onPostVK);

            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        }

        /// <summary>
        /// Second step. It repeats the request with the URL-encoded post id as post_result, and the
        /// reply goes to onGetPoints like a plain free claim.
        /// </summary>
        public void postVK(string featureId, string postId)
        {
            m_currentProduct = featureId;
            logMsg("BANK: post on wall VK step 2: post_result=" + postId);
            string url = m_pathAddFreePoints;
            url += "&free_product_id=" + featureId;
            url += "&key=" + m_session.key();
            url += "&lang=" + LGApplication.app().language();
            url += "&project=" + m_project;
            url += "&code=" + LGApplication.app().vendor();
            url += "&post_result=" + LGCommon.urlEncode(postId);

            if (m_isSandbox) {
                url += "&test=1";
            }

            m_session.urlSend(url, onGetPoints);

            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        }
        
        public void onPostVK(LGEvent e)
        {
            LGApplication.app().modalmanager().modalWaitHide(true);

	        logMsg("LGBank onGetPoints");

            if (e.isError())
            {
	            logMsg("LGBank onGetPoints error");
                
                LGApplication.app().manager().eventSend("LGEventBankLoaded", new ArrayList(), 1);

                return;
            }

            var httpData = e.m_data as LGHttpData;
            var json = httpData.responseData();

	        // On "ok", the decoded url and post_on_wall_url are read, and the post text comes from
	        // the message attribute. Any other reply clears m_currentProduct.
	        if (json.name() == "ok")
	        {
                // {
                //  post_on_wall_url  - для поста
                //  post_on_wall_text - что написать на поставе
                //  url - информация об отзыве
                // }
                string url = LGCommon.urlDecode(json.attrStr("url"));
                string postLink = LGCommon.urlDecode(json.attrStr("post_on_wall_url"));
                string postText = json.attrStr("message");
                
                var list = new ArrayList();
                list.Add(url);
                list.Add(postLink);
                list.Add(postText);
            }
	        else
	        {
                logMsg("Free item was not purchased");

                m_currentProduct = null;
            }
        }

        public void restoreTransactions()
        {
        }





        /// <summary>
        /// Handles every result from the purchase flow, including the restored ones passed in by
        /// restorePurchases. LGBankPurchaseFinished is sent and the wait dialog hidden before
        /// anything else, so this happens on consume, failure and success alike.
        /// </summary>
        private void OnPurchaseFinished(UM_PurchaseResult result)
        {
            eventSend("LGBankPurchaseFinished", this, 0);

            LGApplication.app().modalmanager().modalWaitHide(true);

            // While a consume started in onCheckReceipt is pending, the result is skipped and the
            // flag cleared.
            if (m_consume)
            {
                m_consume = false;

                return;
            }

            if (result.isSuccess || m_restore)
            {
                m_restore = false;

                // The dialog is shown again for the receipt check, and onCheckReceipt hides it.
                LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");


                string lgReceipt = string.Empty;
                // создать данные запроса покупки

                LGData itemData = new LGData("item");

                LGData rcpt = new LGData(result.product.id);

                m_currentProduct = result.product.id;

                // Android sends the purchase JSON, token and signature, while the other platforms
                // send a single receipt string. Each value is URL-encoded into the "item" node
                // that goes into the request.
                switch (Application.platform)
                {
                    case RuntimePlatform.Android:
                        lgReceipt = jsonMake(result.Google_PurchaseInfo);

                        itemData.attrAdd("jsonData", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("jsonData", LGCommon.urlEncode(lgReceipt));

                        lgReceipt = result.Google_PurchaseInfo.token;

                        itemData.attrAdd("purchaseToken", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("purchaseToken", LGCommon.urlEncode(lgReceipt));

                        lgReceipt = result.Google_PurchaseInfo.signature;

                        itemData.attrAdd("signature", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("signature", LGCommon.urlEncode(lgReceipt));

                        break;
                    case RuntimePlatform.IPhonePlayer:
                        lgReceipt = result.IOS_PurchaseInfo.Receipt;

                        itemData.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        break;
                    case RuntimePlatform.OSXEditor:
                        lgReceipt = result.IOS_PurchaseInfo.Receipt;

                        itemData.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        break;
                    case RuntimePlatform.OSXPlayer: 
                        lgReceipt = result.IOS_PurchaseInfo.Receipt;

                        itemData.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        break;
                    case RuntimePlatform.WP8Player:
                        lgReceipt = result.WP8_PurchaseInfo.receipt;

                        itemData.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        rcpt.attrAdd("receipt", LGCommon.urlEncode(lgReceipt));
                        break;
                }

                logMsg("Product " + result.product.id + " purchase Success");

                // шлем запрос в сервер
                string url = m_pathCheckReceipt;
                url += "&key=" + m_session.key();
                url += "&lang=" + LGApplication.app().language();
                url += "&project=" + m_project;
                url += "&code=" + LGApplication.app().vendor();
                
                if (m_isSandbox) {
                    url += "&test=1";
                }

                LGData p = new LGData("data");
                p.nodeAdd("info");
                p.attrAdd("info.key", m_session.key());
                p.attrAdd("info.project", m_project);
                p.attrAdd("info.cm", "check_receipt");
                p.attrAdd("info.p_system", m_platform);

                if(m_isSandbox) {
                 p.attrAdd("info.test", "1");
                }

                // The "item" node follows "info" in the body, the same shape that restorePurchase
                // sends.
                p.nodeAdd(itemData);

                logMsg("Product " + result.product.id + " purchase SUCCESS!!!");

                m_session.urlSend(url, p, onCheckReceipt);
            }
            else
            {
                logMsg("Product " + result.product.id + " purchase Failed");
            }
        }

		/// <summary>
		/// Finishes a receipt check. It hides the wait dialog and ignores replies when no product
		/// is pending. Otherwise it consumes the product on Android and tracks a successful
		/// purchase. It then clears the pending id, reloads the balance and sends
		/// LGEventBankGetPointsOk with a null payload, whatever the server said.
		/// </summary>
		private void onCheckReceipt(LGEvent e)
        { 
            LGApplication.app().modalmanager().modalWaitHide(true);

            if (m_currentProduct == null)
            {
                return;
            }
            switch (Application.platform)
            {
                case RuntimePlatform.Android: 
                    // The flag is raised before Consume so that the next OnPurchaseFinished call
                    // is skipped. The consume is requested before the server reply is inspected,
                    // whether that reply is "ok" or not.
                    m_consume = true;
                    SA_Singleton<AndroidInAppPurchaseManager>.Instance.Consume(m_currentProduct);
                    break;
                case RuntimePlatform.IPhonePlayer:
                    break;
                case RuntimePlatform.OSXEditor:
                    break;
                case RuntimePlatform.OSXPlayer: 
                    break;
                case RuntimePlatform.WP8Player:
                    break;
            }

            var httpData = e.m_data as LGHttpData;
            var json = httpData.responseData();


	        
            string transactionId = json.attrStr("transaction_id");

            LGMBuy b = (m_storeItems["Consumables"] as Hashtable)[ m_currentProduct ] as LGMBuy;
            // The item is found by scanning the consumables for a matching product id, and the
            // first match replaces b.
            foreach (LGMBuy buy in (m_storeItems["Consumables"] as Hashtable).Values) {
                if (buy.m_productId == m_currentProduct) {
                    b = buy;
                    break;
                }
            }

            if (json.name() == "ok") {
                logMsg("Purchase Successful");
                LGApplication.app().tracker().gaTrackBuy("buy_cash", transactionId, b.m_title, b.purchase(), b.m_currency, b.m_price.ToString(), b.m_amount.ToString(), 0);
            } else {
		        logMsg("Purchase Failed");
            }

	        m_currentProduct = null;

	        m_session.balance(true);

	        LGApplication.app().manager().eventSend(this, "LGEventBankGetPointsOk", null, 0);
        }

        private void OnProductConsumed(BillingResult e) 
        {
	    }
        
        /// <summary>
        /// Turns the billing-connect result from Init into one of the two events the constructor
        /// subscribed to. Data therefore flows into onReceiveProductData or onErrorProductData.
        /// </summary>
        private void OnGetStoreFinished(UM_BillingConnectionResult result)
        {
            logMsg("STORE ITEMS LOADED !!!!!");
            
            if(result.isSuccess)
            {
                eventSend("LGEventReceiveProductData", this, 0);
            }
            else
            {
                eventSend("LGEventErrorProductData", this, 0);
            }
            

        }
		
		/// <summary>
		/// Returns the purchase's original JSON unchanged. OnPurchaseFinished URL-encodes it as
		/// jsonData.
		/// </summary>
		public string jsonMake(GooglePurchaseTemplate info) 
		{ 
			return info.originalJson;
		}

    }
}
