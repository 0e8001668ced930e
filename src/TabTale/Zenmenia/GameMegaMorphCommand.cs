/*
 * Sets one morph channel on the current character. It scans the MegaMorph components under the
 * character transform and looks for the first one whose lowercased object name contains the name
 * that MegaMapping gives for the role type. That component gets the injected index and value, and
 * the scan stops there. If no component matches, nothing changes.
 */
using strange.extensions.command.impl;

namespace TabTale.Zenmenia {
	/// <summary>
	/// 角色形变调整
	/// </summary>
	public class GameMegaMorphCommand : Command {
		[Inject]
		public GameCharacterController curCharacterController { get ;set;}
		[Inject]
		public RoleMegaTypes roleMegaType { get; set; }
		[Inject]
		public int roleMegaIndex { get; set; }
		[Inject]
		public float roleMegaContent { get; set; }

		[Inject]
		public GamePlayerDressController dressController{ get; set;}
		[Inject]
		public GameData gameData{ get; set;}

		public override void Execute () {
			MegaMorph[] megaMorphs = curCharacterController.mCharacterTrans.GetComponentsInChildren<MegaMorph>();
			for(int i = 0 ; i < megaMorphs.Length ; i++)
			{
				// Only the object name is lowercased, so a mapped name with capitals can never
				// match.
				if (megaMorphs [i].gameObject.name.ToLower().Contains (gameData.MegaMapping (roleMegaType))) {
					megaMorphs[i].SetPercent(roleMegaIndex,roleMegaContent);
					break;
				}
			}
		}
	}
}
