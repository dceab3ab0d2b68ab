/*
 * Layout of one reel: its id, position, spin direction and visible marks.
 */
using UnityEngine;

public enum ERotateDirection { Down, Up, Left, Right }

public class BarabanInfo
{
    public int id;
    public Vector2 pos;
    public ERotateDirection rotate_direction;
    public int marks_on_screen;
}
