// Stand-in for Ultimate Mobile's UltimateMobileSettings: the in-app product list.
using System.Collections.Generic;
using UnityEngine;

public class UltimateMobileSettings : ScriptableObject
{
	public static UltimateMobileSettings Instance { get; } = CreateInstance<UltimateMobileSettings>();

	public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
}
