/*
 * Shows a full-screen splash for _splashDuration seconds, then fades it out and destroys it. Start
 * sizes the texture to the root screen and picks a texture by screen shape. Update counts both
 * timers down. OnDestroy sends a first-time-user analytics event when there is no player or the
 * tutorial is not complete.
 */
using UnityEngine;
using EvbeDor;
public class galnovoSplashHandler : MonoBehaviour
{
    #region Vars
    public UITexture	_SplashBG;

    public float	    _splashDuration;
    private float	    _splashTimer;
    
    public float	    _fadeDuration;
    private float	    _fadeTimer;

    private bool        fade;
    #endregion

    #region Unity Life Cycle

    void Start()
    {
        _splashTimer = _splashDuration;
        _fadeTimer = _fadeDuration;

        Vector3 scale = _SplashBG.transform.localScale;
        scale.x = EvbeDor.EvbeDorUtilities.RootScreenWidth();
        scale.y = EvbeDor.EvbeDorUtilities.RootScreenHeight();
        _SplashBG.transform.localScale = scale;

        // The wider-screen check takes priority over the higher-screen check, and a screen that
        // matches neither gets the third texture.
        if (EvbeDor.EvbeDorUtilities.IsWiderScreen())
        {
            _SplashBG.mainTexture = Resources.Load<Texture>("Textures/Splash/galnovo_ipad");
        }
        else if (EvbeDor.EvbeDorUtilities.IsHigherScreen())
        {
            _SplashBG.mainTexture = Resources.Load<Texture>("Textures/Splash/galnovo_iphone_5");
        }
        else
        {
            _SplashBG.mainTexture = Resources.Load<Texture>("Textures/Splash/galnovo_iphone_4");
        }
    }

    // Update is called once per frame
    void Update()
    {
        _splashTimer -= Time.deltaTime;

        if (_splashTimer <= 0f)
        {
            // With a splash of 2 and a fade of 1, the fade starts after 2 s. The object is
            // destroyed 0.1 s after the fade timer or alpha reaches 0, about 3.1 s in total. A
            // fade of 0 destroys the object as soon as the splash ends.
            if (_fadeDuration > 0f)
            {
                if (!fade)
                {
                    TweenAlpha.Begin(gameObject, _fadeDuration, 0f);
                    fade = true;
                }

                _fadeTimer -= Time.deltaTime;

                if (_fadeTimer <= 0f || _SplashBG.alpha <= 0f)
                {
                    Destroy(gameObject, 0.1f);
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    void OnDestroy()
    {
        // The || short-circuits, so TutorialService is only asked when a player exists.
        if (GameUtility.GetGamePlayer() == null || !Service.Get<TutorialService>().TutorialComplete)
        {
            AnalyticsManager.trackFirstTimeUserQuestExperience(1, "loading_page");
        }
    }

    #endregion

}
