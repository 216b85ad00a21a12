/*
 * On each enable, fills the goal texts with the time-attack time for the scene controller's star
 * count, or 40 when no controller is found. Two frames after Start, the object deactivates itself.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using CoreEngine;

public class TimeAttackTimeReplacer : MonoBehaviour
{
    public Text GoalDescr;
    public Text GoalMain;
    public string TimeMask = "%%Time%%";

    private void Start()
    {
        StartCoroutine(_Start());
    }

    private IEnumerator _Start()
    {
        yield return new WaitForEndOfFrame(); 
        yield return new WaitForEndOfFrame();
        gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        HiddenObjectSceneController controller = FindObjectOfType<HiddenObjectSceneController>();
        int time = 40;
        if (controller != null) {
            time = SwrveConfig.Get<HO_TimeAttackConfig>().GetTime(controller.mTAStarsCount);
        }
        // Once the mask has been replaced, it is gone from the text, so later enables only update
        // GoalMain.
        GoalDescr.text = GoalDescr.text.Replace(TimeMask, time.ToString());
        GoalMain.text = time.ToString();
    }
}
