/*
 * Tutorial popup used in two variants told apart by the object's name: the one named
 * PopupTutorialSmall shows one-time tutorials for Time Attack and True Hell or a spacebar prompt,
 * and any other name shows only the full translated help. Start translates the labels, OnShow
 * picks which child objects are visible, and OnHide rewinds the spacebar animation. The play
 * button, Space or a click outside the logo corner either starts the gameplay session or pops the
 * popup.
 */
using UnityEngine;

public class PopupTutorial : MonoBehaviour
{
    public UITextField TextField_MoveTheMouse;
    public UITextField TextField_ClickToThrow;
    public UITextField TextField_MakeItQuick;
    public UITextField TextField_ReachTargetScore;
    public UITextField TextField_Press;
    public UITextField TextField_Spacebar;
    public UITextField TextField_ToContinue;
    public UITextField TextField_Small;

    public GameObject SpacebarObject;
    public GameObject TutorialObjectNormal;
    public GameObject TutorialObjectSmall;

    public Button ButtonPlay;

	void Start()
    {
        LocalizationUtils pLoc = Manager<GameManager>.Get().Localization;

        pLoc.TranslateText(TextField_MoveTheMouse, "{help_trajectory}");
        pLoc.TranslateText(TextField_ClickToThrow, "{help_click}");
        pLoc.TranslateText(TextField_MakeItQuick, "{help_bonus}");

        pLoc.TranslateText(ButtonPlay.GetTextField(), "{back}");

        // Only the small variant gets the continue prompt, and only the other variant gets the
        // target-score line.
        if (name == "PopupTutorialSmall")
        {
            pLoc.TranslateText(TextField_ToContinue, "{spacebar_continue}");
        }

        if (name != "PopupTutorialSmall")
            pLoc.TranslateText(TextField_ReachTargetScore, "{help_reach_target}");
    }

    void OnShow(UIPopup pPopup)
    {
        LocalizationUtils pLoc = Manager<GameManager>.Get().Localization;
        GameManager pManager = Manager<GameManager>.Get();

        // Time Attack is checked before True Hell; each first-time tutorial sets its PlayerData
        // flag and saves at once, so it shows at most once per saved profile.
        if (name == "PopupTutorialSmall")
        {
            if (!PlayerData.HasPlayedTimeAttack &&
                pManager.GameType == GameManager.GameTypes.TIME_ATTACK)
            {
                SpacebarObject.SetActive(false);
                TutorialObjectNormal.SetActive(false);
                TutorialObjectSmall.SetActive(true);

                ButtonPlay.gameObject.SetActive(true);

                pLoc.TranslateText(TextField_Small, "{tutorial_timeattack}");

                PlayerData.HasPlayedTimeAttack = true;
                PlayerData.Save();
            }
            else if (!PlayerData.HasPlayedTrueHell &&
                     pManager.GameType == GameManager.GameTypes.TRUE_HELL)
            {
                SpacebarObject.SetActive(false);
                TutorialObjectNormal.SetActive(false);
                TutorialObjectSmall.SetActive(true);

                ButtonPlay.gameObject.SetActive(true);

                pLoc.TranslateText(TextField_Small, "{tutorial_hell}");

                PlayerData.HasPlayedTrueHell = true;
                PlayerData.Save();
            }
            else
            {
                // Without a first-time tutorial, the spacebar prompt and its animation are shown
                // only once firstTutorialShown is positive; otherwise the child objects keep their
                // previous states.
                if (PlayerData.firstTutorialShown > 0)
                {
                    SpacebarObject.SetActive(true);
                    ButtonPlay.gameObject.SetActive(false);

                    TutorialObjectSmall.SetActive(false);
                    // Inside this branch the condition is false, so the normal tutorial is hidden.
                    TutorialObjectNormal.SetActive(PlayerData.firstTutorialShown <= 0);

                    SpacebarObject.animation.Play("TextSpacebarAnim");
                }
            }
        }
    }

    void OnHide(UIPopup pPopup)
    {
        if (SpacebarObject != null)
        {
            // Rewinds and samples the prompt animation so the next show starts from its first
            // frame.
            SpacebarObject.animation["TextSpacebarAnim"].normalizedTime = 0f;
            SpacebarObject.animation.Sample();
        }
    }

    void OnPlayButtonClick(Button kButton)
    {
        GameManager pManager = Manager<GameManager>.Get();

        // Starting is allowed only for the small variant while the game waits to start and the
        // camera is in its slideshow; in every other case the button just closes the topmost
        // popup.
        if (name == "PopupTutorialSmall" &&
            pManager.GameState == GameManager.GameStates.WaitStart &&
            Manager<CameraManager>.Get().CamState == CameraManager.CamStates.slideshow)
        {
            pManager.StartGameplaySession();
        }
        else
        {
            Manager<UIManager2>.Get().PopPopup();
        }
    }

    void Update()
    {
        // nothingPressed stays true when nothing relevant was pressed, and then the method
        // returns early.
        bool nothingPressed = true;
        if (Input.GetKeyDown(KeyCode.Space))
        {
            nothingPressed = false;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            // Check if not clicked on logo
            if (Input.mousePosition.y >= 65.0f || Input.mousePosition.x > 160.0f)
                nothingPressed = false;
        }

        if (nothingPressed)
            return;

        // Input is acted on only while TutorialObjectSmall or SpacebarObject is active; a missing
        // reference counts as inactive.
        if (TutorialObjectSmall == null || (TutorialObjectSmall != null && !TutorialObjectSmall.activeSelf))
        {
            if (SpacebarObject == null || (SpacebarObject != null && !SpacebarObject.activeSelf))
                return;
        }

        GameManager pManager = Manager<GameManager>.Get();

        // Same dispatch as OnPlayButtonClick.
        if (name == "PopupTutorialSmall" &&
            pManager.GameState == GameManager.GameStates.WaitStart &&
            Manager<CameraManager>.Get().CamState == CameraManager.CamStates.slideshow)
        {
            pManager.StartGameplaySession();
        }
        else
        {
            Manager<UIManager2>.Get().PopPopup();
        }
    }
};
