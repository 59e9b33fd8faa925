/*
 * Shows a user's photo album as a grid of screen-wide cells, one placeholder widget per photo, and
 * lets the owner take, pick, delete or upload photos. On create it builds the views at once from a
 * loaded photo list, or requests the list, then info for each photo, and builds them once every
 * info reply has come. m_PhotoPlaces must stay index-aligned with m_user.m_photoList and sized to
 * m_photoCount, because selection, captions and deletion use one index for both. Centering a page
 * fills its placeholder on first view and updates the "n/count" caption; new photos go to index 0.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Common.Navigator;
using SELSALIO.Models;
using SELSALIO.Session;
using LG.Storage;
using SELSALIO.Views.UI;
using System.Collections.Generic;
using UnityEngine;

public class LGSPhoto : LGNavigatorScene
{
    /// <summary>
    /// The album owner, taken from the scene context in onCreate.
    /// </summary>
    protected LGMUser m_user;
    protected UIScrollView m_scroll;
    protected UIGrid m_grid;
    /// <summary>
    /// Placeholder widgets in grid order; index i shows m_user.m_photoList[i].
    /// </summary>
    protected List<UIWidget> m_PhotoPlaces;
    /// <summary>
    /// Index of the centered photo, or -1 before any page has been centered; del() does nothing
    /// while it is out of range.
    /// </summary>
    protected int m_currentSelected = -1;

    #region КОМАНДЫ

    public LGSPhoto() : base()
    {
    }

    /// <summary>
    /// Goes back only when no navigator animation is playing.
    /// </summary>
    public void prevwindow()
    {
        if (m_navigator.noAnimPlaying)
        {
            LGApplication.app().navigator().sceneBack();
        }
    }

    public override void onEventNavbarBackTouch(object o)
    {
        LGEvent e = (LGEvent)o;
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventBackTouch)
        {
            LGApplication.log("LGSPhoto Event", e.m_sender.ToString() + e.m_name);
            LGApplication.app().navigator().sceneBack();
        }
    }

    /// <summary>
    /// Handles the upload result for the photo that onImagePicked inserted at index 0. On error,
    /// that photo and its placeholder are removed and LGSError is shown. On success, the grid is
    /// re-laid out, the caption reads "1/count" and page 0 is centered.
    /// </summary>
    public void onPhotoUpload(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(false);

        // The image that sent the event supplies the event name to unsign, so the subscription is
        // removed per image.
        LGImage aImage = e.m_data as LGImage;
        eventUnsign(aImage.eventImageUploaded, onPhotoUpload);
        if (e.isError())
        {
            m_user.photoDel(m_user.m_photoList[0], false);
            if (m_PhotoPlaces.Count > 0)
            {
                GameObject.DestroyImmediate(m_PhotoPlaces[0].gameObject);
                m_PhotoPlaces.RemoveAt(0); 
            }
            m_navigator.sceneLoadWithAnimForw("LGSError");
        }
        else
        {
            m_grid.Reposition();
            ((LGVNavBarLobby)m_navbar).caption = localizable("album.titleAlbum", "Photo ") + 1.ToString() + "/" + m_user.m_photoCount.ToString();
            if (m_user.m_photoList.Count > 0)
            {
                onCenterPhoto(0);
            }
            // The new photo's id is the server's: the album is read again, as on entering.
            eventSign(m_user.eventPhotoList, onPhotoList);
            LGApplication.app().storage().userPhotoList(m_user.m_id);
        }
    }

    /// <summary>
    /// Scales the picked image so its longer side is 480 pixels while keeping the aspect, shows it
    /// as a new first page and uploads it. For a 2000x1000 image the aspect is 2.0, so iw stays 240
    /// and ih becomes floor(240/2)=120, doubled to 480x240. A 1000x2000 image gives 120x240,
    /// doubled to 240x480.
    /// </summary>
    private void onImagePicked(UM_ImagePickResult result)
    {
        // Unsubscribed first, so each take() or add() handles exactly one pick.
        SA_Singleton<UM_Camera>.Instance.OnImagePicked -= onImagePicked;
        if (result.IsSucceeded)
        {
            Texture2D texture = result.image;

            int iw = 240;
            int ih = 240;

            float aspect = (float)texture.width / (float)texture.height;

            iw = (aspect >= 1.0f) ? iw : Mathf.FloorToInt(ih * aspect);
            ih = (aspect < 1.0f) ? ih : Mathf.FloorToInt(ih / aspect);

            iw *= 2;
            ih *= 2;
            
            Texture2D scaled = new Texture2D(iw, ih);
            Color[] pixels = new Color[iw * ih];
            int copyIndex = 0;
            float toW = 1.0f / iw;
            float toH = 1.0f / ih;

            // Samples the source bilinearly at normalized coordinates x/iw and y/ih, row by row
            // from the bottom row up, in the order SetPixels expects.
            for (int y = 0; y < ih; y++)
            {
                for (int x = 0; x < iw; x++)
                {
                    pixels[copyIndex] = texture.GetPixelBilinear(x * toW, y * toH);
                    copyIndex++;
                }
            }
            // Apply pushes the pixel changes to the texture so it can be displayed.
            scaled.SetPixels(pixels);
            scaled.Apply();

            string aURL;

            aURL = LGApplication.app().session().photoUrlUpload();

            // Without an upload URL, the method stops before anything is added to the album.
            if (aURL == null || aURL.Length == 0)
            {
                return;
            }

            LGImage aImage = LGImage.imageEmpty();
            aImage.imageSet(scaled);
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

            // The local photo is built from the image's id and url and added at index 0 before the
            // upload, so its page appears immediately.
            LGMUserPhoto aPhoto = LGMUserPhoto.lgPhoto(aImage.m_id);
            aPhoto.m_url = aImage.url();
            aPhoto.m_storage = LGApplication.app().storage();
            aPhoto.m_user = m_user;

            m_user.photoAdd(aPhoto, 0, false);
            if (m_PhotoPlaces == null) m_PhotoPlaces = new List<UIWidget>();
            // Brings the placeholder count to m_photoCount. Extra widgets are destroyed from the
            // end; missing ones are created at index 0 and moved to the first sibling slot, so
            // grid order matches list order. With 2 placeholders and a count of 3, one widget is
            // added at the front.
            if (m_PhotoPlaces.Count != m_user.m_photoCount)
            {
                if (m_PhotoPlaces.Count > m_user.m_photoCount)
                {
                    for (int i = m_PhotoPlaces.Count; i > m_user.m_photoCount; i--)
                    {
                        Destroy(m_PhotoPlaces[i - 1].gameObject);
                        m_PhotoPlaces.RemoveAt(i - 1);
                    }
                }
                else if (m_PhotoPlaces.Count < m_user.m_photoCount)
                {
                    for (int i = m_PhotoPlaces.Count; i < m_user.m_photoCount; i++)
                    {
                        m_PhotoPlaces.Insert(0, NGUITools.AddChild<UIWidget>(m_grid.gameObject));
                        m_PhotoPlaces[0].transform.SetAsFirstSibling();
                    }
                }
            }
            m_grid.Reposition();

            // The first placeholder is filled with the local texture instead of a download and
            // sized to its panel.
            var aWidget = m_PhotoPlaces[0];
            var aVP = aWidget.GetComponentInChildren<LGVAlbumPhoto>();
            if (aVP == null)
            {
                var aPanel = aWidget.GetComponentInParent<UIPanel>();
                aWidget.width = Mathf.FloorToInt(aPanel.width);
                aWidget.height = Mathf.FloorToInt(aPanel.height);
                var aPhotoObj = LGVAlbumPhoto.albumPhoto(aWidget);
                aPhotoObj.find<UITexture>().fixedAspect = true;
                aPhotoObj.setLabel(m_user.m_photoList[0].m_title);
                aPhotoObj.setImage(aImage.image());
            }

            // Starts the upload; onPhotoUpload receives the result.
            aImage.toHttp(aURL, onPhotoUpload);
        }
    }

    /// <summary>
    /// Runs after the delete request; a transport error or an error in the response leaves the
    /// album unchanged.
    /// </summary>
    public void onPhotoDel(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);
        LGMUserPhoto aPhoto;
        if (e.isError() || ((LGHttpData)e.m_data).responseData().isError())
        {
            return;
        }
        // Removes the model entry and placeholder at m_currentSelected, then centers the photo now
        // at that index, or the previous one if the last photo was deleted. With 3 photos and
        // index 2 selected, 2 remain and index 1 is centered; deleting the only photo centers
        // nothing.
        aPhoto = m_user.m_photoList[m_currentSelected];
        m_user.photoDel(aPhoto, false);
        // Deactivated first because Destroy only takes effect at the end of the frame.
        m_PhotoPlaces[m_currentSelected].gameObject.SetActive(false);
        Destroy(m_PhotoPlaces[m_currentSelected].gameObject);
        m_PhotoPlaces.RemoveAt(m_currentSelected);
        m_grid.Reposition();
        if (m_currentSelected < m_PhotoPlaces.Count)
        {
            onCenterPhoto(m_currentSelected);
        }
        else if (m_PhotoPlaces.Count != 0)
        {
            onCenterPhoto(m_currentSelected - 1);
        }
    }

    /// <summary>
    /// take() and add() share one path: pickers are closed, onImagePicked is subscribed, the game
    /// center m_skip flag is set and then the camera or gallery is opened.
    /// </summary>
    public void take()
    {
        LGApplication.app().modalmanager().modalHideAll();
        SA_Singleton<UM_Camera>.Instance.OnImagePicked += onImagePicked;
        LGApplication.app().gameCenter().m_skip = true;
        SA_Singleton<UM_Camera>.Instance.GetImageFromCamera();
    }

    public void add()
    {
        LGApplication.app().modalmanager().modalHideAll();
        SA_Singleton<UM_Camera>.Instance.OnImagePicked += onImagePicked;
        LGApplication.app().gameCenter().m_skip = true;
        SA_Singleton<UM_Camera>.Instance.GetImageFromGallery();
    }

    /// <summary>
    /// Asks the server to delete the selected photo by id; onPhotoDel changes the local album only
    /// after a successful reply.
    /// </summary>
    public void del()
    {
        if (m_user.m_photoList == null || m_currentSelected < 0 || m_currentSelected >= m_user.m_photoList.Count)
        {
            return;
        }
        string aURL = LGApplication.app().session().photoUrlDel(m_user.m_photoList[m_currentSelected].m_id.ToString());
        if (aURL == null || aURL.Length == 0)
        {
            return;
        }
        LGApplication.app().session().urlSend(aURL, onPhotoDel);
        LGApplication.app().modalmanager().modalHideAll();
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
    }

    /// <summary>
    /// Closes pickers and opens the LGSNotAvailable scene.
    /// </summary>
    public void save()
    {
        LGApplication.app().modalmanager().modalHideAll();
        m_navigator.sceneLoadWithAnimForw("LGSNotAvailable");
    }

    /// <summary>
    /// Opens a four-button picker whose buttons run take, add, del and save in that order, each
    /// labelled with localized text.
    /// </summary>
    public void onEventNavbarOptionsTouch(LGEvent e)
    {
        if (e.m_name == ((LGVNavBarLobby)m_navbar).eventOptionsTouch)
        {
            var aPP = LGCommon.Button4PickerShow(take, add, del, save);
            aPP.setButton1Label(localizable("profile.profile_album_add", "take photo"));
            aPP.setButton2Label(localizable("profile.profile_album_take", "select from album"));
            aPP.setButton3Label(localizable("profile.profile_album_del", "delete"));
            aPP.setButton4Label(localizable("profile.profile_album_save", "save"));
        }
    }

    #endregion
    #region КОМАНДЫ

    public void onTopUpTouch()
    {
        m_navigator.sceneLoadWithAnimForw("LGSBank");
    }

    /// <summary>
    /// Records the selection, fills the placeholder on first view by downloading the photo from its
    /// URL, and sets the caption to "(nom+1)/count": index 0 of 5 reads "Photo 1/5".
    /// </summary>
    private void onCenterPhoto(int nom)
    {
        m_currentSelected = nom;
        UIWidget aWidget = m_PhotoPlaces[nom];
        var aVP = aWidget.GetComponentInChildren<LGVAlbumPhoto>();
        if (aVP == null)
        {
            var aPanel = aWidget.GetComponentInParent<UIPanel>();
            aWidget.width = Mathf.FloorToInt(aPanel.width);
            aWidget.height = Mathf.FloorToInt(aPanel.height);
            var aPhotoObj = LGVAlbumPhoto.albumPhoto(aWidget);
            aPhotoObj.find<UITexture>().fixedAspect = true;
            aPhotoObj.setLabel(m_user.m_photoList[nom].m_title);
            aPhotoObj.avatarDownloadfromHttp(m_user.m_photoList[nom].m_url);
        }

        ((LGVNavBarLobby)m_navbar).caption = localizable("album.titleAlbum", "Photo ") + (nom + 1).ToString() + "/" + m_user.m_photoCount.ToString();
    }

    public void onCenter(GameObject cenObj)
    {
        // Maps the centered object back to its placeholder index; the scroll's UICenterOnChild
        // calls this after onReady hooks it.
        int aObjNom = m_PhotoPlaces.IndexOf(cenObj.GetComponent<UIWidget>());
        onCenterPhoto(aObjNom);
    }

    /// <summary>
    /// Builds the album once photo data is ready. It hooks centering, aligns the placeholder count
    /// with m_photoCount as onImagePicked does but without reordering siblings, centers photo 0 if
    /// the list is not empty and hides the wait modal.
    /// </summary>
    protected void onReady()
    {
        GetComponentInChildren<UICenterOnChild>().onCenter = onCenter;
        if (m_PhotoPlaces == null) m_PhotoPlaces = new List<UIWidget>();
        if (m_PhotoPlaces.Count != m_user.m_photoCount)
        {
            if (m_PhotoPlaces.Count > m_user.m_photoCount)
            {
                for (int i = m_PhotoPlaces.Count; i > m_user.m_photoCount; i--)
                {
                    Destroy(m_PhotoPlaces[i - 1].gameObject);
                    m_PhotoPlaces.RemoveAt(i - 1);
                }
            }
            else if (m_PhotoPlaces.Count < m_user.m_photoCount)
            {
                for (int i = m_PhotoPlaces.Count; i < m_user.m_photoCount; i++)
                {
                    m_PhotoPlaces.Insert(0, NGUITools.AddChild<UIWidget>(m_grid.gameObject));
                }
            }
        }
        if (m_user.m_photoList.Count > 0)
        {
            onCenterPhoto(0);
        }
        LGApplication.app().modalmanager().modalWaitHide(false);
    }
    
    /// <summary>
    /// Counts info replies for the current list load; onPhotoList resets it.
    /// </summary>
    int photocounter = 0;
    public void onPhotoInfo(LGEvent e)
    {
        LGMUserPhoto aT = e.m_data as LGMUserPhoto;
        photocounter++;
        // Runs onReady once the number of replies reaches m_photoCount, e.g. on the third reply
        // for three photos. It then unsigns the info event of the photo that replied last.
        if (photocounter >= m_user.m_photoCount)
        {
            onReady();
            eventUnsign(aT.eventInfoName(), onPhotoInfo);
        }
    }

    /// <summary>
    /// Requests info for each listed photo, signing onPhotoInfo on that photo's own info event
    /// before each request. An error reply stops here.
    /// </summary>
    public void onPhotoList(LGEvent e)
    {
        if (e.isError())
        {
            return;
        }
        photocounter = 0;
        foreach (var aT in m_user.m_photoList)
        {
            eventSign(aT.eventInfoName(), onPhotoInfo);
            LGApplication.app().storage().userPhotoInfo(aT.m_id);
        }
    }

    #endregion

    #region СОБЫТИЯ

    /// <summary>
    /// Sets a black background, takes the user from m_context and shows "1/count", or "0/0" for an
    /// empty album, in the caption. Only the current user's album gets the options button.
    /// </summary>
    protected override void onCreate()
    {
        m_BG.color(Color.black);
        LGApplication.log("<color=green>Create " + this.GetType().ToString() + "</color>");

        loadNavbar("LGVNavbarPhoto");
        m_user = (LGMUser)m_context;
        var aNavbar = (LGVNavBarLobby)m_navbar;
        int p = m_user.m_photoCount > 0 ? 1 : 0;
        aNavbar.caption = localizable("album.titleAlbum", "Photo ") + p.ToString() + "/" + m_user.m_photoCount.ToString();
        aNavbar.backButtonVisible = true;
        if (m_user == LGMUser.lgMe())
        {
            aNavbar.optionButtonVisible = true;
        }
        else
        {
            aNavbar.optionButtonVisible = false;
        }
        
        m_PhotoPlaces = new List<UIWidget>();
        m_scroll = find<UIScrollView>();
        m_grid = find<UIGrid>();

        
        if (m_user.m_photoCount > 0)
        {
            // Each grid cell is as wide as the application, so every photo fills one page; one
            // empty placeholder is created per counted photo.
            m_grid.cellWidth = LGApplication.app().width();
            for (int i = 0; i < m_user.m_photoCount; i++)
            {
                m_PhotoPlaces.Add(NGUITools.AddChild<UIWidget>(m_grid.gameObject));
            }

            // A loaded list builds the views at once. Otherwise the list is requested behind a
            // wait modal and onReady runs after all info replies.
            if (m_user.m_photoList != null)
            {
                onReady();
            }
            else
            {
                LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
                eventSign(m_user.eventPhotoList, onPhotoList);
                LGApplication.app().storage().userPhotoList(m_user.m_id);
            }
        }
    }

    /// <summary>
    /// Options are signed only for the current user's album, matching the button's visibility.
    /// </summary>
    protected override void onEnter()
    {
        LGApplication.log("<color=green>Enter " + this.GetType().ToString() + "</color>");
        eventSign(((LGVNavBarLobby)m_navbar).eventBackTouch, onEventNavbarBackTouch);
        if (m_user == LGMUser.lgMe())
            eventSign(((LGVNavBarLobby)m_navbar).eventOptionsTouch, onEventNavbarOptionsTouch);
    }

    protected override void onLeave()
    {
        LGApplication.log("<color=green>Leave " + this.GetType().ToString() + "</color>");
        LGApplication.app().manager().eventUnsignAll(this);
    }

    protected override void onDestroy()
    {
        LGApplication.log("<color=green>Destroy " + this.GetType().ToString() + "</color>");
    }

    #endregion
}
