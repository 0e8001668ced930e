// The training room and its popups: the exercise choice, the finished panel and the score pop-up.
using System.Linq;
using TabTale;
using TabTale.Zenmenia;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class SceneTable
	{
		/// <summary>
		/// Builds the training room: a UI camera and one Canvas holding the timer, counters, the
		/// jump view and the venue's common bar, bubble, map button and star.
		/// </summary>
		static Node[] TrainingScene()
		{
			// The timer's starting text 30 matches fullTime 30, and countDown starts at 3.
			// Stars(1, 200) gives a single position, (-300, 300).
			return new[] {
				N("Camera_UI", typeof(Camera)),
				N("Canvas", typeof(Canvas), typeof(GameTrainingSceneManager),
					N("Timer", typeof(Text), typeof(GameTrainingTimerView), Set<Text>(t => t.text = "30"), Set<GameTrainingTimerView>(v => v.fullTime = 30)),
					N("JumpCountText", typeof(Text), Set<Text>(t => t.text = "0")),
					N("Tip", typeof(Image), "inactive"),
					N("countDown", typeof(Text), "inactive", Set<Text>(t => t.text = "3")),
					N("scoreParentTrans"),
					N("TimeOut", typeof(Image), typeof(Animation), "inactive", Set<Animation>(a => { a.clip = new AnimationClip { name = "TimeOut", length = 1.5f }; a.AddClip(a.clip, a.clip.name); })),
					N("uiParent"),
					N("AnchorBottom"),
					StatesBar(GameSceneId.TrainingRoom),
					LoadButton("MapButton", GameSceneId.Map),
					Bubble(GameSceneId.TrainingRoom, GameSceneId.Restaurant, GameSceneId.Restaurant),
					CrossPromoButton(),
					Stars(1, 200),
					N("JumpTraining", typeof(GameJumpTrainingView), typeof(AudioSource),
						N("rope", typeof(Animation), "inactive", Set<Animation>(a => { foreach (var c in new[] { Clip("rope01", 1f), Clip("rope02", 2.5f), Clip("rope03", 1f) }) a.AddClip(c, c.name); })),
						Set<GameJumpTrainingView>(v =>
						{
							// The jump view's rope is its own child, but the text, tip and
							// countdown are its siblings on the Canvas, so those are found from
							// its parent.
							var ui = v.transform.parent;
							v.ropeTrans = v.transform.Find("rope");
							v.JumpCountText = ui.Find("JumpCountText").GetComponent<Text>();
							v.Tip = ui.Find("Tip").gameObject;
							v.countDown = ui.Find("countDown").gameObject;
						})),
					Set<GameTrainingSceneManager>(v =>
					{
						// Chains Any entries StartJump to JumpTree and StartFall to Jump_Fall,
						// with lengths 0.6 and 1.
						v.targetAnimController = new RuntimeAnimatorController { name = "TrainingAnimator" }
							.Transition("Any", "StartJump", "JumpTree").Transition("Any", "StartFall", "Jump_Fall").Length("JumpTree", 0.6f).Length("Jump_Fall", 1f);
						// These three are direct children of the Canvas that holds the manager.
						v.scoreParentTrans = v.transform.Find("scoreParentTrans");
						v.TimeOutGameObject = v.transform.Find("TimeOut").gameObject;
						v.uiParent = v.transform.Find("uiParent").gameObject;
					})),
			};
		}

		/// <summary>
		/// An empty clip carrying only a name and a length, as the rope's three clips of 1, 2.5 and
		/// 1 seconds do.
		/// </summary>
		static AnimationClip Clip(string name, float length) { return new AnimationClip { name = name, length = length }; }

		static Node TrainingSelectPrefab()
		{
			// Choosing Training_Jumping only closes the popup.
			return N("TrainingSelectPrefab", N("grayBg", typeof(Image)), NameButton("Training_Jumping", ClosesPopup));
		}

		static Node TrainingFinishedPrefab()
		{
			// The finished panel offers the same jump button, which closes the popup, plus a
			// button that loads the map.
			return N("TrainingFinishedPrefab", N("grayBg", typeof(Image)), NameButton("Training_Jumping", ClosesPopup),
				LoadButton("MapButton", GameSceneId.Map));
		}
	}
}
