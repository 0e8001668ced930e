// Stand-in for the MegaFiers morph component: keeps the percent set on each morph channel.
using System.Collections.Generic;
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
	readonly Dictionary<int, float> percents = new Dictionary<int, float>();
	public void SetPercent(int channel, float percent) { percents[channel] = percent; }
}
