/*
 * Fills the map's star progress bar and label. On Start, ComputeStar sets the target star count
 * from how many shows have been played, launches a flying GameMapStarMove star when stars were
 * earned and the show was not entered, clamps the current count to the target, and shows current
 * over target.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;
using strange.extensions.signal.impl;
using strange.extensions.command.impl;

namespace TabTale.Zenmenia
{
    public class GameMapStarView : GameView
    {
        [Inject]
        public GameRecordStateModel recordStateModel { get ; set; }
        [Inject]
        public GameData gameData { get; set; }
        
        public Image starProcessImage;
        public Text starText;
        public GameObject mapStar;
        public Transform createPos;
        public Transform targetPos;
        private GameObject star;
        private string starStr;

        void Start()
        {
            ComputeStar();
        }

        void Update()
        {
            
        }

        private void ComputeStar()
        {
            // showTimes 1 gives 1 star, 2 gives 3, 3 gives 7, and any other value, including 0,
            // gives 10.
            switch (recordStateModel.showTimes)
            {
                case 1:
                    recordStateModel.maxStar = 1;
                    break;
                case 2:
                    recordStateModel.maxStar = 3;
                    break;
                case 3:
                    recordStateModel.maxStar = 7;
                    break;
                default:
                    recordStateModel.maxStar = 10;
                    break;
            }
            // The prefab needs a GameMapStarMove component; its target is set here, before that
            // star's Start begins the flight.
            if (!gameData.isEnteredShow && gameData.sceneStarCount > 0)
            {
                star = Instantiate(mapStar);
                star.transform.SetParent(createPos);
                star.GetComponent<GameMapStarMove>().targetPos = targetPos;
            }
            // The clamp is written back into the model, so a surplus is dropped and not just
            // hidden.
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                recordStateModel.currentStar = recordStateModel.maxStar;
            }
            // maxStar is at least 1 after the switch, so the divisor is never zero. For example, 2
            // of 3 stars fills the bar to about 0.667 and shows "2 / 3".
            starProcessImage.fillAmount = recordStateModel.currentStar * 1.0f / recordStateModel.maxStar;
            starStr = recordStateModel.currentStar + " / " + recordStateModel.maxStar;
            starText.text = starStr;
        }
    }
}
