/*
 * Shows a loading bar while resources are prepared, reading the shared PackRes.loadStep every
 * frame. Each step sets a ceiling and a label, and the bar rises by 0.01 per frame toward that
 * ceiling. Once the bar reaches 1, the login object is shown and both the bar and this manager are
 * turned off. Start must build the bar before Update can run.
 */
using UnityEngine;
using LuaInterface;

public class LoginSceneMgr : MonoBehaviour
{
    GameObject sliderObj;                                   //加载条
    UISlider slider;                                //自己UI系统的加载条
    UILabel progressTypeTxt, progressValueTxt;      //自己UI系统的显示条

    public GameObject loginLua;                         //加载的lua登录界面

    bool isInit = false;

    /// <summary>
    /// This is the ceiling for the current step; the bar climbs toward it but never passes it.
    /// </summary>
    float maxPercent = 0f;                          //最大百分比

    // Use this for initialization
    void Start()
    {
        // Loads the bar prefab, looks up the slider and the two labels by child name, and parents
        // it under the scene's UIRoot.
        sliderObj = Instantiate(Resources.Load<GameObject>("UI/Login/LoginScene"));
        slider = sliderObj.transform.FindChild("jindutiao").FindChild("jindu").GetComponent<UISlider>();
        progressTypeTxt = sliderObj.transform.FindChild("progressmsg").GetComponent<UILabel>();
        progressValueTxt = sliderObj.transform.FindChild("progressmsg").FindChild("jindu").GetComponent<UILabel>();

        progressTypeTxt.text = string.Empty;
        progressValueTxt.text = string.Empty;

        Utils.UIHelper.AddChild(FindObjectOfType<UIRoot>().gameObject, sliderObj);
    }

    // Update is called once per frame
    void Update()
    {
        switch (PackRes.loadStep)
        {
            // This is the only step that resets the bar to zero.
            case RES_STEP.RES_STEP_NONE:
                slider.value = 0f;
                maxPercent = 0f;
                progressTypeTxt.text = string.Empty;
                break;

            case RES_STEP.RES_STEP_UNZIP:
                maxPercent = 0.25f;
                progressTypeTxt.text = "解压资源中";
                break;

            case RES_STEP.RES_STEP_CHECKUPDATE:
                maxPercent = 0.5f;
                progressTypeTxt.text = "检查升级版本中";
                break;

            case RES_STEP.RES_STEP_ASSETBUNDLE:
                maxPercent = 0.75f;
                progressTypeTxt.text = "外部资源加载中";
                break;

            case RES_STEP.RES_STEP_LOADLUA:
                // Short of 1, so only completion opens the login view.
                maxPercent = 0.99f;
                progressTypeTxt.text = "脚本配置加载中";
                break;

            case RES_STEP.RES_STEP_COMPLETE:
                maxPercent = 1f;
                // Completion jumps straight to 1 instead of climbing, so the switch below happens
                // on the same frame.
                slider.value = 1f;
                progressTypeTxt.text = "场景生成中";
                break;
        }

        // For example, at 0.30 during the upgrade check the next frame gives 0.31, and the bar
        // stops at 0.5. If a later step has a lower ceiling, Min pulls the bar down to it.
        slider.value = Mathf.Min(slider.value + 0.01f, maxPercent);

        // isInit ensures the switch happens only once.
        if (slider.value >= 1f && !isInit)
        {
            loginLua.SetActive(true);
            sliderObj.SetActive(false);
            this.gameObject.SetActive(false);

            isInit = true;
        }

        progressValueTxt.text = string.Empty;
    }
}
