/*
 * Ground-station variant of LogicStation, keyed by eGroundStation values.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_Create_Ground_Station : LogicStation<eGroundStation>
{
    public override Type StationType => Type.Ground;
}
