/*
 * Binds a UI slider to a float stored in PlayerPrefs under Key, mapped into [min, max]. One second
 * after Start it loads the stored value or DefaultValue, sends it to eventReceiver's named method,
 * and moves the slider to it. Each slider move maps the 0–1 slider position back into range, saves
 * it and sends it again. The label uses the translated text as a format string with the value as
 * {0}.
 */
using UnityEngine;
using System;
using System.Collections;

public class FloatPreference : MonoBehaviour {

    #region Variables

    public UISlider slider;
    public UILabel label;

    public string sliderlabel;
    private string translatedLabel;
    public float min;
    public float max = 1;
    public GameObject eventReceiver;
    public string functionName;
    public bool translate = true;

    public string Key;
    public float DefaultValue;

    #endregion

    /// <summary>
    /// The translated text is kept once found. It falls back to the raw label only when empty, so a
    /// blank translation shows the raw label text.
    /// </summary>
    private void OnCultureChange(){

        if (translate) {
            translatedLabel = T.UI(sliderlabel);
            if (string.IsNullOrEmpty(translatedLabel)) {
                Debug.LogWarning("No translation for " + sliderlabel);
            }
        }

        // Falls back to the raw label when no translation is used or found.
        if (string.IsNullOrEmpty(translatedLabel)) {
            translatedLabel = sliderlabel;
        }

        float v = Get();
        label.text = String.Format(translatedLabel, v);

    }

    private IEnumerator Start(){
        yield return new WaitForSeconds(1);
        float v = PlayerPrefs.GetFloat(Key, DefaultValue);

        OnCultureChange();

        slider.eventReceiver = gameObject;
        slider.functionName = "OnSliderChange";

        eventReceiver.SendMessage(functionName, v);

        Set(v);
    }
    
    public void OnSliderChange(float mStep){
        // The slider position maps linearly: min 0, max 2, position 0.25 gives 0.5.
        float v = mStep * (max-min) + min;
        PlayerPrefs.SetFloat(Key, v);

        eventReceiver.SendMessage(functionName, v);

        if(label != null)
        label.text = String.Format(translatedLabel, v);
    }

    public void Set(float v){

        v = Mathf.Clamp(v, min, max);

        // Out-of-range values are clamped first. The division requires max to differ from min.
        float normalized = (v-min) / (max - min);

        slider.sliderValue = normalized;

        if(label != null)
            label.text = String.Format(translatedLabel, v);
    }

    public float Get(){
        return (slider.sliderValue * (max-min)) + min;
    }
}
