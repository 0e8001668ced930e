/*
 * Serializable pair tying a MsgTransgromType value to a Transform.
 */
using UnityEngine;
using System;
using TabTale;

/// <summary>
/// 手機訊息設定專用的物件類別
/// </summary>
[Serializable]
public class MsgDesignerTransform
{
    public MsgTransgromType type;
    public Transform trans;
}
