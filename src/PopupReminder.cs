/*
 * Popup that closes itself after a count of frames, so how long it stays up depends on the frame
 * rate. Awake also translates its text.
 */
using UnityEngine;

public class PopupReminder : MonoBehaviour
{
    public GameObject TextField_Remind;

    private int m_iTimer;

    void Awake()
    {
        // At 60 frames per second, 100 frames is about 1.7 s.
        m_iTimer = 100;

        LocalizationUtils kLocalizationUtils = GameObject.Find("LanguageSelector").GetComponent<LocalizationUtils>();

        kLocalizationUtils.TranslateText(TextField_Remind.GetComponent<UITextField>(), "{tutorial_target}");
    }

    void Update()
    {
        m_iTimer = m_iTimer - 1;
        if (m_iTimer <= 0)
        {
            Manager<UIManager2>.Get().PopPopup();
            m_iTimer = -1;
        }
    }
}
