/// <summary>
/// Top bar of the album (prefab "LGVNavbarPhoto"): back, caption and options; it has no bank.
/// </summary>
public class LGVNavbarPhoto : LGVNavBarLobby
{
	public override void onStart()
	{
	}
}
