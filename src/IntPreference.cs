/*
 * Binds a stepped UI slider to an int stored in PlayerPrefs under Key, within [min, platformMax].
 * One second after Start, a matching entry in defaults can override the default value and the
 * maximum for the running platform. Start then loads the stored value, sends it to eventReceiver's
 * named method, sets the slider's steps and callback, and positions the slider. Each slider move
 * rounds the position back to an int, saves it and sends it on. The label uses the translated text
 * as a format string.
 */
using UnityEngine;
using System;
using System.Collections;

public class IntPreference : MonoBehaviour {

    #region Variables

    public UISlider slider;
    public UILabel label;

    public string sliderlabel;
    private string translatedLabel;
    public int min;
    public int max;
    public int step = 1;
    public GameObject eventReceiver;
    public string functionName;
    public bool translate = true;

    public string Key;
    public int DefaultValue;

    public PlatformDefault[] defaults;
    /// <summary>
    /// Replaces max once Start has run; it is 0 before that.
    /// </summary>
    private int platformMax;

    [Serializable]
    public class PlatformDefault
    {
        public RuntimePlatform platform;
        public int defaultValue;
        public int maxValue;
    }

    #endregion

    private void OnCultureChange()
    {

        if (translate) {
            translatedLabel = T.UI(sliderlabel);
            if (string.IsNullOrEmpty(translatedLabel))
            {
                Debug.LogWarning("No translation for " + sliderlabel);
            }
        }

        if (string.IsNullOrEmpty(translatedLabel))
        {
            translatedLabel = sliderlabel;
        }

        int v = Get();
        label.text = string.Format(translatedLabel, v);

    }

    public virtual IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        platformMax = max;
        int defValue = DefaultValue;
        // When several entries match the platform, the last one wins.
        foreach (PlatformDefault def in defaults)
        {
            if (def.platform == Application.platform)
            {
                defValue = def.defaultValue;
                platformMax = def.maxValue;
            }
        }

        int v = PlayerPrefs.GetInt(Key, defValue);
        // This first send tolerates a missing receiver; the second send below uses the default
        // options, so it logs an error when nothing handles it.
        eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);

        OnCultureChange();

        // One stop per step, both ends included: min 0, max 10, step 2 gives 6 stops.
        slider.numberOfSteps = (platformMax - min) / step + 1;

        slider.eventReceiver = gameObject;
        slider.functionName = "OnSliderChange";

        eventReceiver.SendMessage(functionName, v);

        Set(v);
    }

    public void OnSliderChange(float mStep)
    {
        // The position is rounded to the nearest int: min 0, platformMax 10, position 0.34 gives
        // 3.4, so 3.
        int v = Mathf.RoundToInt(mStep * (platformMax - min) + min);
        PlayerPrefs.SetInt(Key, v);

        eventReceiver.SendMessage(functionName, v, SendMessageOptions.DontRequireReceiver);

        if (label != null)
            label.text = string.Format(translatedLabel, v);
    }

    public void Set(int v)
    {

        // There is no clamp, unlike the float version. The float cast avoids integer division: 3
        // in 0..10 gives 0.3.
        float normalized = (float)(v - min) / (platformMax - min);

        slider.sliderValue = normalized;

        if (label != null)
            label.text = string.Format(translatedLabel, v);
    }

    public int Get()
    {
        return Mathf.RoundToInt((slider.sliderValue * (platformMax - min)) + min);
    }
}
