/*
 * Static geometry helpers for a reel. They build a reel object and its symbol sprites, and they
 * compute the points just outside the visible window where sprites enter and leave. They also wrap
 * a sprite that has passed the exit back to the entry. GenerateSprite and CheckSpritePosition
 * depend on the start and finish positions that CalcProperties sets. Positions are local to the
 * reel, with the window centred on its origin, and each direction moves along only one axis.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBarabanTools {


    public static UIBarabanSprite GenerateSprite(UIBaraban baraban, MarkInfo markInfo, int idx)
    {
        GameObject go = new GameObject("BarabanSprite");
        go.transform.parent = baraban.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        UIBarabanSprite sprite = go.AddComponent<UIBarabanSprite>();
        // Assigning markInfo runs the sprite's setter, which resets it to the mark's sprite and
        // subscribes the bonus or scatter handler.
        sprite.markInfo = markInfo;
        sprite.atlas = markInfo.spriteAtlas;
        sprite.spriteName = markInfo.spriteName;
        sprite.MakePixelPerfect();

        Vector3 pos = Vector3.zero;
        float step_vert = 0;
        float step_horz = 0;
        // Sprites are laid out one step apart, starting at the finish point and going back against
        // the direction of travel. For Down with height 500 and 5 sprites, the step is 100 and the
        // finish y is -300, so idx 0 sits at -300, idx 2 at -100 and idx 5 at 200.
        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:
                step_vert = baraban.visible_size.y / baraban.sprite_count;
                pos.y = baraban.finish_position.y + step_vert * idx;
                break;
            case ERotateDirection.Up:
                step_vert = baraban.visible_size.y / baraban.sprite_count;
                pos.y = baraban.finish_position.y - step_vert * idx;
                break;
            case ERotateDirection.Left:
                step_horz = baraban.visible_size.x / baraban.sprite_count;
                pos.x = baraban.finish_position.x + step_horz * idx;
                break;
            case ERotateDirection.Right:
                step_horz = baraban.visible_size.x / baraban.sprite_count;
                pos.x = baraban.finish_position.x - step_horz * idx;
                break;
        }
        // The axis the reel does not move along stays at 0.
        sprite.transform.localPosition = pos;

        return sprite;
    }
    public static void CalcProperties(UIBaraban baraban)
    {
        // The window is centred on the reel origin: a size of 150 x 500 gives x from -75 to 75 and
        // y from -250 to 250.
        Rect r = new Rect();
        r.xMin = -baraban.visible_size.x * 0.5f;
        r.yMin = -baraban.visible_size.y * 0.5f;
        r.xMax = baraban.visible_size.x * 0.5f;
        r.yMax = baraban.visible_size.y * 0.5f;
        baraban.visible_rect = r;

        float step_vert = 0;
        float step_horz = 0;
        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:
                step_vert = baraban.visible_size.y / baraban.sprite_count;

                // Start and finish lie half a step beyond the visible edges, so sprites appear and
                // vanish fully outside the window. A height of 430 with 4 sprites gives a step of
                // 107.5, a start of 268.75 and a finish of -268.75. Up, Left and Right mirror this
                // on their axis.
                baraban.start_position.y = (baraban.visible_size.y / 2 + step_vert * 0.5f);
                baraban.finish_position.y = -(baraban.visible_size.y / 2 + step_vert * 0.5f);
                break;
            case ERotateDirection.Up:
                step_vert = baraban.visible_size.y / baraban.sprite_count;

                baraban.start_position.y = -(baraban.visible_size.y / 2 + step_vert * 0.5f);
                baraban.finish_position.y = (baraban.visible_size.y / 2 + step_vert * 0.5f);
                break;
            case ERotateDirection.Left:
                step_horz = baraban.visible_size.x / baraban.sprite_count;

                baraban.start_position.x = (baraban.visible_size.x / 2 + step_horz * 0.5f);
                baraban.finish_position.x = -(baraban.visible_size.x / 2 + step_horz * 0.5f);
                break;
            case ERotateDirection.Right:
                step_horz = baraban.visible_size.x / baraban.sprite_count;

                baraban.start_position.x = -(baraban.visible_size.x / 2 + step_horz * 0.5f);
                baraban.finish_position.x = (baraban.visible_size.x / 2 + step_horz * 0.5f);
                break;
        }
    }
    /// <summary>
    /// Returns how far the transform overhangs the bottom (yMin) and top (yMax) of the visible
    /// rect, measured as fractions of its y scale. Only Down is measured; other directions and null
    /// inputs give an all-zero rect. Example: local y -240 and scale 40 give a bottom edge of -260,
    /// so yMin = (-250 + 260) / 40 = 0.25, while yMax stays 0.
    /// </summary>
    public static Rect GetVisibleCoeffs(UIBaraban baraban, Transform trans)
    {
        Rect r = new Rect(0, 0, 0, 0);

        if (baraban == null || trans == null)
        {
            return r;
        }

        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:
                {
                    float left = trans.localPosition.y - trans.localScale.y * 0.5f;
                    float right = trans.localPosition.y + trans.localScale.y * 0.5f;

                    if (left <= baraban.visible_rect.yMin)
                        r.yMin = (baraban.visible_rect.yMin - left) / trans.localScale.y;
                    if (right >= baraban.visible_rect.yMax)
                        r.yMax = (right - baraban.visible_rect.yMax) / trans.localScale.y;
                    Debug.LogWarning(r.yMin);
                }
                break;
        }

        return r;
    }

    /// <summary>
    /// The reel is created under the controller at bi.pos, and its window size depends on how many
    /// marks it shows: 150 x 500 for five or more, 150 x 430 for fewer.
    /// </summary>
    public static UIBaraban GenerateBaraban(BarabanInfo bi, UISlotController parent, List<MarkInfo> initMarks)
    {
        GameObject go = new GameObject("Baraban" + bi.id);
        go.transform.parent = parent.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = bi.pos;

        UIBaraban new_b = go.AddComponent<UIBaraban>();
        new_b.id = bi.id;
        new_b.rotateDirection = bi.rotate_direction;
        new_b.sprite_count = bi.marks_on_screen;
        if (new_b.sprite_count >= 5)
        {
            new_b.visible_size = new Vector2(150f, 500f);
        }
        else
        {
            new_b.visible_size = new Vector2(150f, 430f);
        }
        new_b.Generate(initMarks);
        return new_b;
    }

    /// <summary>
    /// Once a sprite reaches or passes the finish coordinate, it is shifted by start minus finish,
    /// so its overshoot is kept and the spacing stays even. For Down with finish -300 and start
    /// 300, a sprite at -310 moves to 290. The method returns true only when this call wrapped the
    /// sprite.
    /// </summary>
    public static bool CheckSpritePosition(UIBarabanSprite sprite, UIBaraban baraban)
    {
        bool isSpriteOut_from_begin = false;

        switch (baraban.rotateDirection)
        {
            case ERotateDirection.Down:
                if (sprite.transform.localPosition.y <= baraban.finish_position.y)
                {
                    sprite.transform.localPosition = baraban.start_position
                        + (sprite.transform.localPosition - baraban.finish_position);
                    isSpriteOut_from_begin = true;
                }
                break;
            case ERotateDirection.Up:
                if (sprite.transform.localPosition.y >= baraban.finish_position.y)
                {
                    sprite.transform.localPosition = baraban.start_position
                        + (sprite.transform.localPosition - baraban.finish_position);
                    isSpriteOut_from_begin = true;
                }
                break;
            case ERotateDirection.Left:
                if (sprite.transform.localPosition.x <= baraban.finish_position.x)
                {
                    sprite.transform.localPosition = baraban.start_position
                        + (sprite.transform.localPosition - baraban.finish_position);
                    isSpriteOut_from_begin = true;
                }
                break;
            case ERotateDirection.Right:
                if (sprite.transform.localPosition.x >= baraban.finish_position.x)
                {
                    sprite.transform.localPosition = baraban.start_position
                        + (sprite.transform.localPosition - baraban.finish_position);
                    isSpriteOut_from_begin = true;
                }
                break;
        }
        return isSpriteOut_from_begin;
    }
}
