/*
 * Describes one selectable head: its text, purchase product ID, preview image and render assets.
 */
using System;
using UnityEngine;

[Serializable]
public class HeadClass {
	public string name;
	public string description;
	public string iap;
	
	public Sprite previewImage;
	public MeshFilter headMesh;
	public Material headTexture;
	public bool male, human;
}
