/*
 * Keeps panels by key and shows at most one at a time through the static current, hiding the one
 * shown before.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class UIManager : MonoBehaviour
{
    public static UIManager current;
    private Dictionary<string, GameObject> panels;
    private GameObject currentActive;
    public Text scoreText;
    private void Awake()
    {
        current = this;
        panels = new Dictionary<string, GameObject>();
    }

    public void addPanel(string key, GameObject panel)
    {
        // Re-adding a key replaces its panel, and every panel starts hidden.
        panels[key] = panel;
        panel.SetActive(false);
    }

    public void showPanel(string key)
    {
        if(currentActive != null)
        {
            currentActive.SetActive(false);   
        }
        // An unknown key throws KeyNotFoundException after the previous panel has already been
        // hidden.
        currentActive = panels[key];
        if (currentActive != null)
        {
            currentActive.SetActive(true);
        }
    }

    public void showPanel(GameObject panel)
    {
        if (currentActive != null)
        {
            currentActive.SetActive(false);
        }
        currentActive = panel;

        if (currentActive != null)
        {
            currentActive.SetActive(true);
        }
    }

    public void changeScoreText(float score)
    {
        // The cast truncates, so 250.9 shows as 250.
        scoreText.text = ((int)score).ToString();
    }

}
