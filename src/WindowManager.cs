/*
 * Tracks which window is shown, with nothing drawn. show_window replaces the current window at
 * once; windows can also be queued, and show_windows_list shows the first of them. Each
 * close_window clears the window and runs its own callback. It then shows the next queued window
 * or, with the queue empty, runs the list's callback once.
 */
using System;
using System.Collections.Generic;

public enum EGameWindow { wnd_add_found, wnd_mystery_bonus, wnd_big_win, wnd_mega_win, wnd_level_up, wnd_rate_us }

// The window prefabs are scene content: a shown window is current_window with its current_param.
public static class WindowManager
{
    class WindowToShow
    {
        public EGameWindow window;
        public object param;
        public Action closed;
    }

    public static EGameWindow? current_window;
    public static object current_param;
    static Action m_current_closed;
    static List<WindowToShow> m_show_list = new List<WindowToShow>();
    static Action m_list_closed;

    public static int WindowsCountInList
    {
        get { return m_show_list.Count; }
    }

    public static void show_window(EGameWindow window, object param = null)
    {
        show_window(new WindowToShow { window = window, param = param });
    }
    static void show_window(WindowToShow window)
    {
        // The window being replaced does not get its closed callback.
        current_window = window.window;
        current_param = window.param;
        m_current_closed = window.closed;
    }

    public static void add_window_to_show_list(EGameWindow window, object param = null, Action closed = null)
    {
        m_show_list.Add(new WindowToShow { window = window, param = param, closed = closed });
    }

    public static void show_windows_list(Action closed)
    {
        m_list_closed = closed;
        // The queue must hold a window: taking the first of an empty list throws.
        show_next_window();
    }
    static void show_next_window()
    {
        show_window(m_show_list[0]);
        m_show_list.RemoveAt(0);
    }

    // The shown window's close button.
    public static void close_window()
    {
        if (current_window == null)
            return;
        Action closed = m_current_closed;
        // Cleared before the callback runs, so a callback may show a new window, though a queued
        // window, if any, then replaces it.
        current_window = null;
        current_param = null;
        m_current_closed = null;
        if (closed != null)
            closed();

        if (m_show_list.Count > 0)
        {
            show_next_window();
        }
        else if (m_list_closed != null)
        {
            Action list_closed = m_list_closed;
            m_list_closed = null;
            list_closed();
        }
    }
}
