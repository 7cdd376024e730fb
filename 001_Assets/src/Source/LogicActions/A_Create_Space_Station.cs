/*
 * Space-station variant of LogicStation, keyed by eStation values.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Create_Space_Station : LogicStation<eStation>
{
    public override Type StationType => Type.Space;
}
