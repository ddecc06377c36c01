/*
 * Lets a UI Image take clicks only where its sprite is opaque. The UI raycaster calls
 * IsRaycastLocationValid for each hit test, and the method samples the sprite's alpha at the
 * pointer. Start caches the Image and first checks that the texture can be read.
 */
using UnityEngine;
using UnityEngine.UI;

public class AlphaButtonClickMask : MonoBehaviour, ICanvasRaycastFilter 
{
    protected Image _image;

    public void Start() 
    {
        _image = GetComponent<Image>();

        //check that this component will actually work: we need a readable Texture2D
        Texture2D _texture = _image.sprite.texture;
        bool _failed = false;

        if (_texture != null) 
        {
            try 
            {
                // The pixels are read only as a probe and the result is discarded; a thrown
                // UnityException marks the texture as unreadable.
                _texture.GetPixels32();
            }
            catch (UnityException e) 
            {
                Debug.LogError(e.Message);
                _failed = true;
            }
        }
        else 
        {
            _failed = true;
        }

        if (_failed) 
        {
            Debug.LogError("This script need an Image with a readbale Texture2D to work.");
        }
    }


    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        Vector2 _localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(_image.rectTransform, sp, eventCamera, out _localPos);
         
        Vector2 _pivot = _image.rectTransform.pivot; 
        // Local coordinates are measured from the pivot, so adding the pivot gives 0..1 across the
        // rect; for example, pivot 0.5, local x -50 and width 200 give 0.25.
        Vector2 normalizedPosition = new Vector2((_pivot.x + _localPos.x / _image.rectTransform.rect.width), (_pivot.y + _localPos.y / _image.rectTransform.rect.height)); 

        // Maps that fraction into the sprite's sub-rectangle, then divides by the texture size to
        // get the UV to sample.
        Vector2 _spritePosInTexture = new Vector2(_image.sprite.rect.x + normalizedPosition.x * _image.sprite.rect.width, _image.sprite.rect.y + normalizedPosition.y * _image.sprite.rect.height);
        _spritePosInTexture.x /= _image.sprite.texture.width;
        _spritePosInTexture.y /= _image.sprite.texture.height;
                 
        return _image.sprite.texture.GetPixelBilinear(_spritePosInTexture.x, _spritePosInTexture.y).a > 0.1f; 
    }

}
