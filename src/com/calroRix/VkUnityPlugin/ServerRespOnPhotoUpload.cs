namespace com.calroRix.VkUnityPlugin
{
	/*A successful request will return a JSON object with the following fields:

 
server – code for the upload server;
photos_list – list of detailed information about the photos in the JSON format;
aid – id of the album;
hash – call parameter;
gid – id of the community owning the album, or 0 if the album is private.
Warning! The response structure is undocumented. The described response structure may become irrelevant later.
	*/
	
	
	public class ServerRespOnPhotoUpload
	{
		/// <summary>
		/// Property names follow the JSON fields listed above. server is the upload server's code.
		/// </summary>
		public int server{ get; set;}
		/// <summary>
		/// Holds the photo details as a JSON string, still to be parsed.
		/// </summary>
		public string photos_list{ get; set;}
		public int aid{ get; set;}
		/// <summary>
		/// Must be passed back as a call parameter.
		/// </summary>
		public string hash{ get; set;}
		/// <summary>
		/// 0 when the album is private, otherwise the id of the owning community.
		/// </summary>
		public int gid{ get; set;}

	}
}
