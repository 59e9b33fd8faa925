/*
 * Holds the upload server reply: upload URL, album id, user id.
 */
namespace com.calroRix.VkUnityPlugin
{
	public class GetUploadServerResp
	{
		public string upload_url{ get; set;}
		public int album_id{ get; set;}
		public int user_id{ get; set;}

	}
}
