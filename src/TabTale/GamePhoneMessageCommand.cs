/*
 * Execute has an empty body; the command only holds a popup prefab path and an injected modality
 * manager, next to two parameterless signal types.
 */
using strange.extensions.command.impl;
using TabTale.Zenmenia;
using TabTale;
using UnityEngine;
using strange.extensions.signal.impl;

namespace TabTale
{
	public class GamePhoneMessageCommand : Command
	{
		string mTargetPrefabName = "PhoneMessage/PhoneMessagePopup";



		[Inject]
		public IModalityManager modalityManager { get; set; }

		public override void Execute()
		{
			
		}
	}
    public class GamePhoneMessageSignal : Signal
    {
        
    }
    public class GamePhoneFisrtMessageSignal : Signal
    {
        
    }
}
