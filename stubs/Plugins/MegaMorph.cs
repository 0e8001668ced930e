// Stand-in for the MegaFiers morph component: a channel's percent is its renderer's blend-shape weight.
using UnityEngine;

public class MegaMorph : MonoBehaviour
{
	public void SetPercent(int channel, float percent) { GetComponent<SkinnedMeshRenderer>().SetBlendShapeWeight(channel, percent); }
}
