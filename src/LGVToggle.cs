/// <summary>
/// Check box. A touch flips it; the screen reads check in the handler the prefab wires next.
/// </summary>
public class LGVToggle : LGVObject
{
	public bool check { get; set; }

	public void onTouch()
	{
		check = !check;
	}
}
