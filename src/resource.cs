/*
 * Holds an asset path with slots for a sprite, font, material and audio clip, each starting null.
 */
using Logic;
using UnityEngine;
using TMPro;

public class Resource {
    public string path;
    public SpriteResource sprite;
    public TMP_FontAsset font;
    public Material material;
    public AudioClip audio;
    
    public Resource(string path) {
        this.path = path;
        this.sprite = null;
        this.font = null;
        this.material = null;
        this.audio = null;
    }
}
