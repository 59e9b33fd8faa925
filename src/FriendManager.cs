using UnityEngine.UI;
using UnityEngine;
using com.calroRix.VkUnityPlugin;

public class FriendManager : MonoBehaviour 
{
	public Text t;
	public Image i;
	
	/// <summary>
	/// LoadImage resizes the texture to the photo's own size; the sprite takes the whole photo.
	/// </summary>
	public void setUpImage(byte[] photo)
	{
		Texture2D result = new Texture2D(200, 200);
		result.LoadImage(photo);
		i.sprite = Sprite.Create(result, new Rect(0f, 0f, result.width, result.height), new Vector2(0.5f, 0.5f));
	}
}
