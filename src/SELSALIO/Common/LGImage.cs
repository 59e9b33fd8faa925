/*
 * Holds a Texture2D and loads it from bytes, a Unity resource, a URL or a file, or uploads it as
 * JPEG to a server. Each instance takes an id from LGObject.useNextId and builds its event names
 * from it, which keeps the events of different images apart. The load, download and upload paths
 * that take a callback store it in m_cb and later pass it an LGEvent with the error code and this
 * image. Uploading crops the image to a centered square when asked, encodes it as JPEG, sends a
 * multipart POST, and parses the reply as LGData to get the stored URL or an error code.
 */
using System;
using UnityEngine;
using BestHTTP;

using SELSALIO.Models;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Common.Http;

namespace SELSALIO.Common
{
    public class LGImage : LGMObject
    {
	    private Action<LGEvent> m_cb;
        private Texture2D m_image = new Texture2D(1, 1);
	    /// <summary>
	    /// Upload state: 2 while a POST is in flight and 0 once the reply callback has run; upload
	    /// refuses to start while it is above 0.
	    /// </summary>
	    private int m_state;
	    private string m_url;
	    
	    public LGImage()
	    {
		    m_id = LGObject.useNextId();
            // The field initializer's 1x1 texture is replaced here by a 0x0 one.
            m_image = new Texture2D(0,0);
	    }
        /// <summary>
        /// Event names carry the image id, so image 5 gives "/event/image/uploaded/5"; the setters
        /// throw, so these names cannot be reassigned.
        /// </summary>
        public string eventImageUploaded
        {
            get
            {
                return "/event/image/uploaded/" + this.m_id;
            }
            set
            {
                throw new System.Exception("try to set constant");
            }
        }
        public string eventImageDownloaded
        {
            get
            {
                return "/event/image/downloaded/" + this.m_id;
            }
            set
            {
                throw new System.Exception("try to set constant");
            }
        }
        public string eventImageLoaded
        {
            get
            {
                return "/event/image/loaded/" + this.m_id;
            }
            set
            {
                throw new System.Exception("try to set constant");
            }
        }
        public string eventImageSaved
        {
            get
            {
                return "/event/image/saved/" + this.m_id;
            }
            set
            {
                throw new System.Exception("try to set constant");
            }
        }
	    
	    public static LGImage imageEmpty()
	    {
		    return new LGImage();
	    }
	    
	    public int id() {return m_id;}
        
        public string url() { return m_url; }
	    
        public Texture2D image() {return m_image;}
        public void imageSet(Texture2D image)
        {
            m_image = image;
        }

        /// <summary>
        /// Texture2D.LoadImage decodes PNG or JPEG bytes into the current texture and resizes it to
        /// fit.
        /// </summary>
        public void fromByte(byte[] array)
        {
            m_image.LoadImage(array);
        }

        /// <summary>
        /// The resource must be a TextAsset that holds the image bytes.
        /// </summary>
        public void fromResource(string name)
        {
            TextAsset data = Resources.Load(name) as TextAsset;
            this.fromByte(data.bytes);
        }

        /// <summary>
        /// OnImageDownloaded is the callback for this request; this path raises no event and calls
        /// no stored callback.
        /// </summary>
        public void fromUrl(string url)
        {
            HTTPManager.SendRequest(url, this.OnImageDownloaded);
        }

        /// <summary>
        /// Replaces the texture with the downloaded one and saves a copy to userData/avatar.png
        /// through LGFileImage.
        /// </summary>
        void OnImageDownloaded(HTTPRequest request, HTTPResponse response)
        {
            m_image = response.DataAsTexture2D;
            LGFileImage image = new LGFileImage();
            image.contentImageSet(m_image);
            image.save("userData/avatar.png");
        }

        /// <summary>
        /// Only one callback is kept, so a new request replaces the callback of any earlier one.
        /// </summary>
        public void fromHttp(string url, Action<LGEvent> cb)
        {
            m_cb = cb;
            LGHttpImage request = new LGHttpImage();
            request.query(url, onFromHttp);
        }

        /// <summary>
        /// Takes the image from the finished LGHttpImage request and passes that request's error
        /// code on under eventImageDownloaded.
        /// </summary>
        protected void onFromHttp(LGEvent e)
        {
            LGHttpImage request = e.m_data as LGHttpImage;
            m_image = request.responseImage().image();
            if (m_cb != null)
            {
                LGEvent ee = LGEvent.lgEvent(eventImageDownloaded, e.m_error, this, this);
                m_cb(ee);
            }
        }

        /// <summary>
        /// Loads synchronously; on failure the texture becomes null and the callback receives error
        /// 1 under eventImageLoaded.
        /// </summary>
        public void fromFile(string path, Action<LGEvent> cb)
        {
            m_cb = cb;
            LGFileImage file = new LGFileImage();
            if (file.load(path))
            {
                m_image = file.contentImage();
            }
            else
            {
                m_image = null;
            }
            this.onFromFile();
        }
        protected void onFromFile()
        {
            if (m_cb != null)
            {
                LGEvent e = LGEvent.lgEvent(eventImageLoaded, (m_image == null)? 1: 0, this, this);
                m_cb(e);
            }
        }

        public void toHttp(string url, Action<LGEvent> cb, bool resize = true)
        {
            m_cb = cb;
            this.upload(url, resize);
        }
        protected void onToHttp(LGEvent e)
        {
            logMsg( "LGIMAGE ON TO HTTP !!!!!!!!!!!!!!!!!!");
            if (m_cb != null)
            {
                LGEvent ee = LGEvent.lgEvent(eventImageUploaded, e.m_error, this, this);
                m_cb(ee);
            }
        }
	    
	    /// <summary>
	    /// Returns false without sending while another upload is pending. Otherwise it returns true
	    /// once the request is sent, and the result arrives later in receive.
	    /// </summary>
	    public bool upload(string url, bool resize)
	    {
            logMsg( "IMAGE STATE " + m_state );
            if (m_state > 0) return false;

            if (resize)
            {
                Texture2D image = m_image;
                int width;
                int hx = 0, hy = 0;
                // Crops to the largest centered square with an even side. For a 641x480 image,
                // width is 480 and hx = 320 - 240 = 80, so columns 80 to 559 are kept. For a
                // 300x401 image, width is 300 and hy = 200 - 150 = 50.
                if (image.width > image.height)
                {
                    width = image.height;
                    width -= width % 2;
                    hx = image.width / 2 - width / 2;
                }
                else
                {
                    width = image.width;
                    width -= width % 2;
                    hy = image.height / 2 - width / 2;
                }

                Texture2D square = new Texture2D(width, width);
                square.wrapMode = TextureWrapMode.Clamp;
                square.SetPixels(image.GetPixels(hx, hy, width, width));
                // Apply uploads the pixels and builds mipmaps; the square then replaces m_image,
                // so later uploads start from the cropped image.
                square.Apply(true);
                m_image = square;
            }
            // Encodes the image as JPEG at quality 90.
            byte[] data = m_image.EncodeToJPG(90);
            LGApplication.log("Sending: " + data);
			
			HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Post, this.receive);
			
            string boundary = "W688GJVREXWXEFTFYFHFHHJJKKL";

            // The body is built by hand as a single multipart part named Filedata, and its
            // boundary lines must use the same boundary as this header.
            request.AddHeader("Content-Type", "multipart/form-data; boundary=" + boundary);

            /// Construct data header
            string headerTemplate = "\r\n--" + boundary + "\r\n";
            headerTemplate += "Content-Disposition: form-data; name=\"Filedata\"; filename=\"qazwsxedcrfv.jpg\"\r\n";
			headerTemplate += "Content-Type: image/jpeg\r\n\r\n";
			
            byte[] headerBytes = LGCommon.stringToBytes(headerTemplate);
			
			/// Construct data footer
			String footerTemplate = "\r\n--"+boundary+"--\r\n";
			byte[] footerBytes = LGCommon.stringToBytes(footerTemplate);
			
			/// Combine header, data, and footer byte arrays.
			byte[] dataArray = new byte[headerBytes.Length + footerBytes.Length + data.Length];
			System.Array.Copy(headerBytes, 0, dataArray, 0, headerBytes.Length);
			System.Array.Copy(data, 0, dataArray, headerBytes.Length, data.Length);
			System.Array.Copy(footerBytes, 0, dataArray, headerBytes.Length + data.Length, footerBytes.Length);
			
			// Write the complete array to the request stream.
			request.RawData = dataArray;
				
			// and send it to the server
			request.DisableCache = true;
			request.Send();

            // The state is set after Send, and receive resets it to 0.
            m_state = 2;
            
            return true;
		}
		
        /// <summary>
        /// A null response counts as a failed request and is reported as error 1. Otherwise the
        /// reply is parsed as LGData. A root named ok sets m_url from its url attribute with error
        /// 0, and a root named error gives its code attribute. Unparsable text gives error 1, and
        /// any other root name gives error 0 without a URL.
        /// </summary>
        private void receive(HTTPRequest request, HTTPResponse response)
        {
            m_state = 0;
            if (response == null)
            {
                LGApplication.log("Request Finished! Request failed!");
                this.onToHttp(LGEvent.lgEvent("LGEventImageUploaded", 1, this, this));
                return;
            }

            LGApplication.log("Request Finished! Data received: " + response.DataAsText);

            LGData data = LGData.lgDataFromString(response.DataAsText);
            int error = 0;
            if (data == null)
            {
                error = 1;
            }
            else if (data.name() == "ok")
            {
                m_url = data.attrStr("url");
            }
            else if (data.name() == "error")
            {
                error = data.attrInt("code");
            }
            LGEvent e = LGEvent.lgEvent("LGEventImageUploaded", error, this, this);
            logMsg("LGIMAGE ON UPLOAD 1");
            logMsg("LGIMAGE ON UPLOAD 2");
            this.onToHttp(e);
        }
	}
}
