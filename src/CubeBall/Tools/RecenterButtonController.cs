/*
 * Runs a three-second countdown on a UI button's label, then recenters the GvrViewer view and
 * restores the label and the button.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CubeBall.Tools
{
    public class RecenterButtonController : MonoBehaviour
    {
        public Button         RecenterButton;
        public Text           RecenterButtonText;

        public void ButtonRecenterClicked()
        {
            StartCoroutine(RecenterCoroutine());
        }

        private IEnumerator RecenterCoroutine()
        {
            // The button is disabled first, so a second click can't start an overlapping countdown
            // while this one runs.
            RecenterButton.interactable = false;
            RecenterButtonText.text     = "3";
            yield return new WaitForSeconds(1);
            RecenterButtonText.text     = "2";
            yield return new WaitForSeconds(1);
            RecenterButtonText.text     = "1";
            yield return new WaitForSeconds(1);
            GvrViewer.Instance.Recenter();
            RecenterButtonText.text     = "Recenter";
            RecenterButton.interactable = true;
        }
    }
}
