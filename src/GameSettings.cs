/*
 * Applies individual game settings to cameras, shaders, quality and screen settings, audio, input
 * components and static flags. Most methods are private and take a single bool, int, float or
 * string, so they suit being called by name, as the SendMessage in IntPreference and
 * FloatPreference does. Static fields carry settings shared across instances and scene loads, such
 * as the sound, particle, creature and sword-button flags. Awake records the native screen
 * resolution once per run, and ScreenResolution restores it for "Native". Calls write into the
 * referenced components, so each method needs its Inspector references assigned.
 */
using UnityEngine;

public class GameSettings : MonoBehaviour
{

    public Camera[] FOV_Camera;

    public CameraEffect cameraEffect;
    
    public Shader earthShader;
    public Shader transparentShader;
    public Shader waterShader;
    public Shader selectorShader;
    public Shader skyShader;
    
    public GameObject waterControl;
    public PlayerStateSave saving;
    public TouchControl control;
    public PlayerHealth health;
    public GameObject fpsCounter;
    /// <summary>
    /// Holds the inverse of the value passed to BackSounds.
    /// </summary>
    public static bool backSoundsMute;
    public static bool enableSwordHitButton;
    public GameObject swordTools;
    public bool allowUnload;
    /// <summary>
    /// Zero means not yet recorded, so only the first Awake stores the resolution and later scene
    /// loads keep it.
    /// </summary>
    static int defWidth = 0;
    static int defHeight = 0;
    static bool defFullscreen;

    public WeatherController weather;
    public Thunder thunder;

    public MouseLook[] mouse;
    public MOGALook[] mogaLook;
    public ControllerLook[] controllerLook;

    public Camera guiCamera;

    public DayTimeManager dayTimeManager;


    public IntPreference hozChunkDistance;
    public IntPreference verChunkDistance;

    public static bool SplitTouchControls;
    public static bool enableDigParticles = true;
    public static bool enableCreatures = true;

    public int currentLOD;

    public TouchControl touchControl;
    public CharacterMotor motor;
    public TouchLook[] touchLook;
    public BoxCollider[] colliders;
    public UIJoystick[] joysticks;
    public GameObject moveJoy;
    public GameObject moveCross;

    public HiResScreenShots hiResScreenShots;

    void Awake()
    {
        if (defWidth == 0 && defHeight == 0)
        {
            defWidth = Screen.width;
            defHeight = Screen.height;
            defFullscreen = Screen.fullScreen;
        }
        
        // A limit of 0 keeps textures at full resolution.
        QualitySettings.masterTextureLimit = 0;
    }

    void ControlType (bool active)
    {
        SplitTouchControls = active;
    }

    void CameraFOV(int value)
    {

        foreach (Camera cam in FOV_Camera)
        {
            cam.fieldOfView = value;
        }

    }

    /// <summary>
    /// Earth and transparent shaders always share the same LOD cap.
    /// </summary>
    void SetTerrainLOD(int lod)
    {
        earthShader.maximumLOD = lod;
        transparentShader.maximumLOD = lod;
    }
    void SetWaterLOD(int lod)
    {
        waterShader.maximumLOD = lod;
        if (waterControl != null)
        {
            // The water control object is active only at LOD 3.
            waterControl.SetActiveRecursively(lod == 3);
        }
    }
    void SetWeather(float forecast)
    {
        weather.humidity = forecast;
    }
    void SetTimeOfDay(float time)
    {
        dayTimeManager.dayStart = time;
    }
    void SetVolume(float volume)
    {
		AudioListener.volume = volume;
    }
    void GUIScale(float size)
    {
        guiCamera.orthographicSize = size;
    }
    void SetFog (float v)
    {
        RenderSettings.fogDensity = v;
        // Fog turns off when the density is 0.0001 or lower, so 0 disables it.
        RenderSettings.fog = RenderSettings.fogDensity > 0.0001;

        if (dayTimeManager != null)
        {
            dayTimeManager.fogDensity = v;
        }
    }
    void AntiAliasing (int lod)
    {
        // Levels 0–3 map to 0, 2, 4 and 8 samples; any other value leaves anti-aliasing unchanged.
        if (lod == 0)
        {
            QualitySettings.antiAliasing = 0;
        }
        if (lod == 1)
        {
            QualitySettings.antiAliasing = 2;
        }
        if (lod == 2)
        {
            QualitySettings.antiAliasing = 4;
        }
        if (lod == 3)
        {
            QualitySettings.antiAliasing = 8;
        }
    }
    void Anisotropic (bool isActive)
    {
        if (isActive)
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Enable;
        }
        if(isActive==false)
        {
            QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;
        }
    }
    void SetSelectorLOD(int lod)
    {
        selectorShader.maximumLOD = lod;
    }
    void SetSkyboxLOD(int lod)
    {
        skyShader.maximumLOD = lod;
    }
    void AutoSaveFrequensy (float seconds)
    {
        saving.saveEvery = seconds;
    }
	void UnloadAssets(bool isActive)
	{
		allowUnload = isActive;
	}
    void FPSCounterActive(bool isActive)
    {
        fpsCounter.SetActiveRecursively(isActive);
    }
    void DigParticles(bool isActive)
    {
        enableDigParticles = isActive;
    }
    void Vibrate(bool isActive)
    {
        health.vibrateWhenHit = isActive;
    }
    void AutoSaveActive(bool isActive)
    {
        saving.autoSave = isActive;
    }
    void HandToolsTilt(bool isActive)
    {
        control.enableToolsEffect = isActive;
        foreach (MouseLook look in mouse)
        {
            look.toolsEffect = isActive;
        }
        foreach (TouchLook look in touchLook)
        {
            look.toolsEffect = isActive;
        }
        foreach (MOGALook look in mogaLook)
        {
            look.toolsEffect = isActive;
        }
    }
    /// <summary>
    /// Takes an int and does nothing.
    /// </summary>
    void NoOp(int v){}

    void DinamicJoy(bool isActive)
    {
        // Collider enabling and joystick centre-on-press follow the same flag.
        foreach (BoxCollider collider in colliders)
        {
            collider.enabled = isActive;
        }
        foreach (UIJoystick joy in joysticks)
        {
            joy.centerOnPress = isActive;
        }

    }
    /// <summary>
    /// Any string other than "Joy" or "Cross" changes nothing.
    /// </summary>
    public void MoveControls(string type)
    {
        if (type == "Joy")
        {
            touchControl.joyMove = true;
            moveJoy.SetActiveRecursively(true);
            moveCross.SetActiveRecursively(false);
        }
        else if (type == "Cross")
        {
            touchControl.joyMove = false;
            moveJoy.SetActiveRecursively(false);
            moveCross.SetActiveRecursively(true);
        }
    }

    void DragSensivity(float mStepValue)
    {
        // The same sensitivity is applied to both axes.
        Vector2 sensivity = new Vector2(mStepValue,mStepValue);
        foreach (TouchLook look in touchLook)
        {
            look.smoother.MouseSensitivity = sensivity;
        }
    }
    void MOGASensivity(float mStepValue)
    {
        Vector2 sensivity = new Vector2(mStepValue, mStepValue);
        foreach (MOGALook look in mogaLook)
        {
            look.smoother.MouseSensitivity = sensivity;
        }
    }
    void DragSmoothing(float mStepValue)
    {
        foreach (TouchLook look in touchLook)
        {
            look.smoother.timeAverage = mStepValue;
        }
    }
    void MOGASmoothing(float mStepValue)
    {
        foreach (MOGALook look in mogaLook)
        {
            look.smoother.timeAverage = mStepValue;
        }
    }

    void InvertY(bool invert)
    {
        // The vertical factor is -1 when inverted and 1 otherwise, written to every look component
        // array.
        int y = invert ? -1 : 1;

        foreach (MouseLook look in mouse)
        {
            look.yfactor = y;
        }

        foreach (TouchLook look in touchLook)
        {
            look.yfactor = y;
        }

        foreach (MOGALook look in mogaLook)
        {
            look.yfactor = y;
        }

        foreach (ControllerLook look in controllerLook)
        {
            look.yfactor = y;
        }
    }

    void MouseSmoothing(float mStepValue)
    {
        foreach (MouseLook look in mouse)
        {
            look.smoother.timeAverage = mStepValue;
        }
    }
    void TiltSensivity(float mStepValue)
    {
        touchControl.tilt.sensitivity = mStepValue;
    }
    void TiltSpeed(float mStepValue)
    {
        touchControl.tilt.tiltTurnSpeed = mStepValue;
    }
    void JoyRotSpeed(float mStepValue)
    {
        touchControl.joystickRotation.joySensivity = mStepValue;
    }
    void AutoJump(bool isActive)
    {
        motor.jumping.autojump = isActive;
    }
    void SwordHitButton(bool isActive)
    {
        enableSwordHitButton = isActive;

        foreach (Transform child in swordTools.transform)
        {
            // Only active tools are updated here; inactive ones get only the static flag set
            // above.
            if (child.gameObject.activeInHierarchy)
            {
                child.GetComponent<SwordAttack>().ToggleSwordButton(isActive);
            }
        }
    }

    void Mute(bool isActive)
    {
        // True means sound on, so mute is stored inverted.
        NGUITools.mute = !isActive;
    }
    void BackSounds(bool isActive)
    {
        backSoundsMute = !isActive;
    }
    void Weather(bool isActive)
    {
        if (weather != null)
        {
            weather.enabled = isActive;
        }
    }
    void EnableBob(bool isActive)
    {
         
        cameraEffect.enabled = isActive;
        
    }
	
    void CameraResolution(string resolution)
    {
        // Expects "WIDTHxHEIGHT" but uses only the width: "1920x1080" gives 1920. Non-numeric text
        // makes int.Parse throw.
        string[] windowRes = resolution.Split('x');
        
        hiResScreenShots.resWidth = int.Parse(windowRes[0]);
    }
	
    void ScreenResolution(string resolution){
        // "Native" restores the resolution recorded in Awake and only calls SetResolution if it
        // differs from the current one.
        if(resolution=="Native"){
            
            //Restore the native screen resolution if it was changed
            if(defWidth != Screen.width || defHeight != Screen.height)
            {
                Screen.SetResolution (defWidth,defHeight,defFullscreen);
            }
            
            return;
        }
        string[] windowRes = resolution.Split('x');
        int width = int.Parse(windowRes[0]);
        int height = int.Parse(windowRes[1]);
            
        // Other values always switch to fullscreen: "1280x720" gives 1280 by 720. A string with no
        // 'x' fails at windowRes[1].
        Screen.SetResolution (width,height,true);
    }
    /// <summary>
    /// Takes a bool and does nothing.
    /// </summary>
    void Default(bool isActive)
    {
    }
    void EnableCreatures (bool isActive)
    {
        enableCreatures = isActive;
    }
}
