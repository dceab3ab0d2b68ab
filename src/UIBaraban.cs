/*
 * Animates one reel. Generate lays out one sprite per initial mark, and Spin starts a timed roll
 * toward a result. While the roll lasts, Update moves every sprite along the start-to-finish axis
 * each frame and lets UIBarabanTools wrap it. Once the stop time passes, the sprites snap to fixed
 * slots, the result's marks are written into them and the static OnBarabanStop event fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIBaraban : MonoBehaviour
{
    public delegate void Event(UIBaraban baraban);

    public static event Event OnBarabanStop = null;

    public int id;
    public ERotateDirection rotateDirection;
    public int sprite_count;
    public Vector2 visible_size;
    public Rect visible_rect;
    public Vector3 start_position;
    public Vector3 finish_position;

    // strips per second
    public float speed = 3;

    List<UIBarabanSprite> m_sprites = new List<UIBarabanSprite>();
    List<MarkInfo> m_result;
    bool m_rotate;
    float m_stop_time;

    public void Generate(List<MarkInfo> initMarks)
    {
        UIBarabanTools.CalcProperties(this);
        for (int idx = 0; idx < initMarks.Count; idx++)
            m_sprites.Add(UIBarabanTools.GenerateSprite(this, initMarks[idx], idx));
    }

    public void Spin(List<MarkInfo> result, float delay)
    {
        m_result = result;
        m_stop_time = Time.time + delay;
        m_rotate = true;
    }

    public void Stop()
    {
        // Only the stop time moves to now, so the reel halts on the next Update rather than inside
        // this call.
        m_stop_time = Time.time;
    }

    void Update()
    {
        if (!m_rotate)
            return;
        if (Time.time >= m_stop_time)
        {
            StopRotation();
            return;
        }
        foreach (UIBarabanSprite sprite in m_sprites)
        {
            // speed counts whole start-to-finish spans per second, scaled here by the frame time.
            sprite.transform.localPosition = sprite.transform.localPosition
                + (finish_position - start_position) * (speed * Time.deltaTime);
            UIBarabanTools.CheckSpritePosition(sprite, this);
        }
    }

    void StopRotation()
    {
        m_rotate = false;
        // Slot idx sits idx/(sprite_count+1) of the way from finish to start. With sprite_count 3,
        // finish y -300 and start 300, the slots land at -300, -150, 0 and 150, so at least
        // sprite_count+1 sprites are needed.
        for (int idx = 0; idx < m_sprites.Count; idx++)
            m_sprites[idx].transform.localPosition = finish_position
                + (start_position - finish_position) * ((float)idx / (sprite_count + 1));
        // Row 0 goes to the slot nearest start, and slot 0 at finish keeps its old mark.
        for (int row = 0; row < sprite_count; row++)
            m_sprites[sprite_count - row].markInfo = m_result[row];

        if (OnBarabanStop != null)
            OnBarabanStop(this);
    }

    // The visible sprites, the first row from the start side first.
    public List<UIBarabanSprite> GetSpritesResult()
    {
        List<UIBarabanSprite> result = new List<UIBarabanSprite>();
        for (int row = 0; row < sprite_count; row++)
            result.Add(m_sprites[sprite_count - row]);
        return result;
    }
}
