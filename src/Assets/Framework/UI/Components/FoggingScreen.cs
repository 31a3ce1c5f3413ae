/*
 * Fades a full-screen image in to opaque and back out, as one instance kept across scene loads.
 * BeginFogging shows the image and raises its alpha; DeclineFogging lowers it; Update runs the
 * fade only while a fade is in progress. OnFoggingComplite is raised when fade-in reaches full
 * opacity, so callers can switch content behind the cover before calling DeclineFogging.
 */
using UnityEngine;
using UnityEngine.UI;

public class FoggingScreen : MonoBehaviour 
{
    public static FoggingScreen Instance;

    public delegate void OnFoggingEventDelegate();
    public event OnFoggingEventDelegate OnFoggingComplite;

    [SerializeField]
    private Image _foggingImage;

    private Color _imageColor;
    private bool _isIncreaseFogging;
    private bool _updateFogging;
    private void Awake()
    {
        // A later copy destroys itself, so the first instance keeps Instance and is the one that
        // survives scene loads.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        if (_foggingImage != null)
        {
            _imageColor = _foggingImage.color;
        }
        DontDestroyOnLoad(gameObject);
            
        SetActive(false);
    }

    public void BeginFogging()
    {
        SetActive(true);
        _isIncreaseFogging = true;
        _updateFogging = true;
    }


    public void DeclineFogging()
    {
        _updateFogging = true;
        _isIncreaseFogging = false;
    }

    private void Update()
    {
        if(!_updateFogging)
            return;
        if (_isIncreaseFogging)
        {
            // Alpha moves by 4 per second, so a full fade from 0 to 1 takes about 0.25 s, about
            // 0.067 per frame at 60 fps.
            _imageColor.a += 4*Time.deltaTime;
            if (_imageColor.a >= 1)
            {
                _updateFogging = false;
                _imageColor.a = 1;
                // The event fires only at the end of a fade-in; fading out raises nothing and just
                // hides the image at alpha 0.
                if (OnFoggingComplite != null)
                {
                    OnFoggingComplite();
                }
            }
        }
        else
        {
            _imageColor.a -= 4*Time.deltaTime;
            if (_imageColor.a <= 0)
            {
                _imageColor.a = 0;
                _updateFogging = false;
                SetActive(false);
            }
        }
        _foggingImage.color = _imageColor;
    }

    public void SetActive(bool value)
    {
        if (_foggingImage != null)
        {
            _foggingImage.enabled = value;
        }
    }

}
