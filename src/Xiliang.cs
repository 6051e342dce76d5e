/*
 * Shows one of four guide panels at a time, typing out each panel's "content" Text with DOTween.
 * Each Show method activates its own guide and hides the other three. One second after Start,
 * AddPainting is called on PackageManager for indices 0 to 79.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Xiliang : MonoBehaviour
{
    public Transform guide1;
    public Transform guide2;
    public Transform guide3;
    public Transform guide4;
    /// <summary>
    /// This is the number of seconds per character, and it is set in Start. A Show call made before
    /// Start would see 0 and finish instantly.
    /// </summary>
    float timePerText;
    // Start is called before the first frame update
    void Start()
    {
        timePerText = 0.1f;
        StartCoroutine(ShowGuide());
    }

    public void Show1()
    {
        guide1.gameObject.SetActive(true);
        guide2.gameObject.SetActive(false);
        guide3.gameObject.SetActive(false);
        guide4.gameObject.SetActive(false);
        Text txtWords = guide1.Find("content").GetComponent<Text>();
        // A typing still under way is completed first, so the whole text is retyped.
        txtWords.DOKill(true);
        string words = txtWords.text;
        // The text is cleared so that DOText types from empty up to the saved string.
        txtWords.text = "";
        // The duration grows with length: 30 characters take 30 × 0.1 = 3 s at a steady rate.
        txtWords.DOText(words, words.Length * timePerText).SetEase(Ease.Linear);
    }

    public void Show2()
    {
        guide1.gameObject.SetActive(false);
        guide2.gameObject.SetActive(true);
        guide3.gameObject.SetActive(false);
        guide4.gameObject.SetActive(false);
        Text txtWords = guide2.Find("content").GetComponent<Text>();
        // The same completion happens as in Show1.
        txtWords.DOKill(true);
        string words = txtWords.text;
        txtWords.text = "";
        txtWords.DOText(words, words.Length * timePerText).SetEase(Ease.Linear);
    }

    public void Show3()
    {
        guide1.gameObject.SetActive(false);
        guide2.gameObject.SetActive(false);
        guide3.gameObject.SetActive(true);
        guide4.gameObject.SetActive(false);
        Text txtWords = guide3.Find("content").GetComponent<Text>();
        txtWords.DOKill(true);
        string words = txtWords.text;
        txtWords.text = "";
        txtWords.DOText(words, words.Length * timePerText).SetEase(Ease.Linear);
    }

    public void Show4()
    {
        guide1.gameObject.SetActive(false);
        guide2.gameObject.SetActive(false);
        guide3.gameObject.SetActive(false);
        guide4.gameObject.SetActive(true);
        Text txtWords = guide4.Find("content").GetComponent<Text>();
        txtWords.DOKill(true);
        string words = txtWords.text;
        txtWords.text = "";
        txtWords.DOText(words, words.Length * timePerText).SetEase(Ease.Linear);
    }

    IEnumerator ShowGuide()
    {
        yield return new WaitForSeconds(1);
        // The third argument is i + 50, so index 0 gets 50 and index 79 gets 129.
        for (int i = 0; i < 80; i++)
        {
            PackageManager.Instance.AddPainting(i, false, i + 50);
        }
    }
}
