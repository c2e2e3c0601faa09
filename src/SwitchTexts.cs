/*
 * Fills the attached Text with the Japanese or English string chosen by PlayerData.Language on
 * Awake; any value other than "ENG" shows the Japanese text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class SwitchTexts : MonoBehaviour
{
    private Text currentText;
    [TextArea(5,8)]
    public string jpnText = "日本語の文章"; 
    [TextArea(5, 8)]
    public string engText = "英語の文章";

    void Awake()
    {
        currentText = GetComponent<Text>();
        switch (PlayerData.Language)
        {
            case "JPN":
                currentText.text = jpnText;
                break;

            case "ENG":
                currentText.text = engText;
                break;

            default:
                currentText.text = jpnText;
                break;
        }
    }
}
