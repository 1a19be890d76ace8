namespace HelloWorld
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Hooks the mouse messages over the program's area and hands each one to
    /// HelloWorld.mouse_hook_delegate with the pointer's place in the program's own pixels. An
    /// answer of 0 takes the message; 1 lets it through.
    /// </summary>
    public class MouseHook : IMessageFilter
    {
        private static float mouse_scale_x = 1f;
        private static float mouse_scale_y = 1f;
        private static Rectangle mouse_rect;
        private static MouseHook filter;

        public static void set_mouse_scale(float scale_x, float scale_y)
        {
            mouse_scale_x = scale_x;
            mouse_scale_y = scale_y;
        }

        /// <summary>
        /// Called on the UI thread, which the filter is added to the first time.
        /// </summary>
        public static void set_mouse_rect(int left, int top, int width, int height)
        {
            mouse_rect = new Rectangle(left, top, width, height);
            if (filter == null)
            {
                filter = new MouseHook();
                Application.AddMessageFilter(filter);
            }
        }

        public bool PreFilterMessage(ref Message m)
        {
            if ((m.Msg < 0x200) || (m.Msg > 0x202) || (HelloWorld.mouse_hook_delegate == null))
            {
                return false;
            }
            // Every message passes the filter; the pointer is read only for the mouse messages.
            Point pointer = Control.MousePosition;
            if (!mouse_rect.Contains(pointer))
            {
                return false;
            }
            return 0 == HelloWorld.mouse_hook_delegate(m.Msg, (int)((pointer.X - mouse_rect.Left) / mouse_scale_x), (int)((pointer.Y - mouse_rect.Top) / mouse_scale_y));
        }
    }
}
