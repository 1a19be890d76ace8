namespace HelloWorld
{
    using centrafuse.Plugins;
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;

    public partial class HelloWorld
    {
        /// <summary>
        /// Starts the program only when the config names both its path and its window. Its end is
        /// reported on the UI thread through the host's MainForm, which outlives the plugin. The
        /// thread starts in every case, and CF_pluginClose stops it.
        /// </summary>
        private void igo8_start()
        {
            this.WriteLog("igo8_start");
            try
            {
                if (this.igo8_config_ok)
                {
                    this.MyProc = new Process();
                    this.MyProc.StartInfo.FileName = this.igo8_exe_path;
                    this.MyProc.EnableRaisingEvents = true;
                    this.MyProc.SynchronizingObject = base.MainForm;
                    this.MyProc.Exited += new EventHandler(this.igo8_exited);
                    this.MyProc.Start();
                    this.igo8_start_fl = true;
                }
            }
            catch (Exception exception)
            {
                CFTools.writeError(exception.ToString());
            }
            this.oThread = new Thread(new ThreadStart(this.igo8_thread));
            this.oThread.IsBackground = true;
            this.oThread.Start();
        }

        /// <summary>
        /// Runs while the program does. It looks for the program's window by its title; once found,
        /// the window's size sets the mouse scale, and in fullscreen the overlay button is drawn
        /// onto the window through the back buffer.
        /// </summary>
        private void igo8_thread()
        {
            while (this.igo8_start_fl)
            {
                try
                {
                    if (window == IntPtr.Zero)
                    {
                        foreach (Process process in Process.GetProcesses())
                        {
                            if (process.MainWindowTitle == this.igo8_wnd_name)
                            {
                                window = process.MainWindowHandle;
                            }
                        }
                        if (window != IntPtr.Zero)
                        {
                            g = Graphics.FromHwnd(window);
                            igo8_dx = (int)g.VisibleClipBounds.Width;
                            igo8_dy = (int)g.VisibleClipBounds.Height;
                            igo8_bb_bitmap = new Bitmap(igo8_button_dx, igo8_button_dy);
                            bb = Graphics.FromImage(igo8_bb_bitmap);
                            base.Invoke(new MethodInvoker(this.calc_scale_factor));
                        }
                    }
                    else if (igo8_fullscreen)
                    {
                        bb.DrawImage(igo8_bitmap, 0, 0, igo8_button_dx, igo8_button_dy);
                        g.DrawImage(igo8_bb_bitmap, igo8_button_x, igo8_button_y);
                    }
                }
                catch (Exception exception) when (!(exception is ThreadAbortException))
                {
                    CFTools.writeError(exception.ToString());
                }
                Thread.Sleep(200);
            }
            window = IntPtr.Zero;
        }
    }
}
