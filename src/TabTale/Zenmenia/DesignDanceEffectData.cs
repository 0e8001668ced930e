/*
 * Holds one dance move's slot index, icon, animation index, advanced flag and two transforms.
 */
using UnityEngine;

namespace TabTale.Zenmenia
{
	public class DesignDanceEffectData
	{
		public Transform fromTrans;
		public Transform toTrans;
		public int targetIndex;
		public Texture2D targetImage;
		public int targetAnimIndex;
		public bool isAdvanced;
	}
}
