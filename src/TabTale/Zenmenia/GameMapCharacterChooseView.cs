/*
 * Shows the head sprite of the current role. On Start it takes the Image on the same object and
 * overrides its sprite with the roleDatas entry whose roleType equals gameData.curRole.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TabTale.Zenmenia
{
    /// <summary>
    /// Pairs a character type with the sprite shown for it, set in the inspector.
    /// </summary>
    [System.Serializable]
    public class RoleHeadData
    {
        public GameCharacterTypes roleType;
        public Sprite sprite;
    }

    public class GameMapCharacterChooseView : GameView {
        [Inject]
        public GameData gameData { get; set; }
        
        public RoleHeadData [] roleDatas ;
        private Image roleImage;

        protected override void Start()
        {
            base.Start();
            roleImage = transform.GetComponent<Image>();
            if (roleImage != null)
            {
                for (int i = 0; i < roleDatas.Length; i++)
                {
                    // If several entries share a role the last one wins; if none match, the Image
                    // keeps its own sprite.
                    if (roleDatas[i].roleType == gameData.curRole)
                    {
                        roleImage.overrideSprite = roleDatas[i].sprite;
                    }
                }
            }
        }
    }
}
