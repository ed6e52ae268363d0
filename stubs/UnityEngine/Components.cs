// Stand-in for the Unity components that only hold what the scripts set (SpriteRenderer,
// TextMesh, Sprite, AudioClip, AudioSource, Animator, Texture2D) and the attributes the scripts
// carry. Nothing is drawn or heard: the example prints what they hold.
using System;
using StbImageSharp;

namespace UnityEngine
{
    /// <summary>
    /// These components only hold values. Play sets isPlaying without advancing time or
    /// timeSamples, PlayOneShot only records the clip name, SetTrigger only stores the name, and
    /// Header and RequireComponent drop their arguments.
    /// </summary>
    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Sprite : Object
    {
        public Sprite(string _name) { name = _name; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string _name, int _lengthSamples, int _channels, int _frequency, bool _stream) =>
            new AudioClip { name = _name, length = (float)_lengthSamples / _frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public float time;
        public int timeSamples;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;

        /// <summary>Only notes the clip in Engine.SoundsPlayed.</summary>
        public void PlayOneShot(AudioClip _clip, float _volumeScale = 1)
        {
            if (_clip != null && volume * _volumeScale > 0)
                Engine.SoundsPlayed.Add(_clip.name);
        }
    }

    public class Animator : Behaviour
    {
        public string LastTrigger { get; private set; }
        public void SetTrigger(string _name) => LastTrigger = _name;
    }

    public class Texture2D : Object
    {
        byte[] Pixels;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int _width, int _height)
        {
            width = _width;
            height = _height;
            Pixels = new byte[_width * _height * 4];
        }

        /// <summary>Decodes a PNG or other image into RGBA and takes its size.</summary>
        public bool LoadImage(byte[] _data)
        {
            try
            {
                ImageResult _image = ImageResult.FromMemory(_data, ColorComponents.RedGreenBlueAlpha);
                width = _image.Width;
                height = _image.Height;
                Pixels = _image.Data;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>y counts from the bottom row, as in Unity.</summary>
        public Color GetPixel(int x, int y)
        {
            // Unity clamps or wraps an x or y outside the texture. Here it reads another pixel or
            // throws.
            int i = ((height - 1 - y) * width + x) * 4;
            return new Color(Pixels[i] / 255f, Pixels[i + 1] / 255f, Pixels[i + 2] / 255f, Pixels[i + 3] / 255f);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string _header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type _type) { } }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }
}
