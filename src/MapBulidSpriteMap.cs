/*
 * Serializable pair tying a scene id to the sprite used when building that scene's minimap.
 */
using UnityEngine;
using TabTale.Zenmenia;
using System;

/// <summary>
/// 場景小地圖建構用的圖片資料
/// </summary>
[Serializable]
public class MapBulidSpriteMap
{
    public GameSceneId id;
    public Sprite sprite;
}
