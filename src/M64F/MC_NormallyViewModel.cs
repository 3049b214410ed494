/*
 * Binds the normally effect's colour and custom-colour flag to
 * NavigationViewModel.Instance.mixCircle.normally; this effect has no speed property. A colour
 * change increments newTaskID and also speaks a fixed phrase through a shared speech synthesizer.
 * The OPEN page command sets MC_Mode to normally and initialises the page thread once.
 * PageThread_Proc writes the current colour and flag as one row in the selected connection's send
 * buffer.
 */
using RenraDex;
using RenraDex.Helpers;
using RenraDex.Keyboard;
using RenraDex.Keyboard.M64F;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace RenraDex.Keyboard.M64F
{
  public  class MC_NormallyViewModel : RenraDex.Helpers.ViewModelBase
    {
        /// <summary>
        /// Built on first Instance read with no lock; the setter may replace it or clear it to
        /// null, which causes a new one to be built.
        /// </summary>
        private static MC_NormallyViewModel instance;

        private static System.Speech.Synthesis.SpeechSynthesizer speaker;

        /// <summary>The spoken cue on a colour change, read out without waiting for it.</summary>
        private void Speak(string text)
        {
            // The synthesizer is static and created on first use, so every cue goes through the
            // same instance and SpeakAsync queues a cue behind any still playing.
            if (speaker == null)
            {
                speaker = new System.Speech.Synthesis.SpeechSynthesizer();
            }
            speaker.SpeakAsync(text);
        }

        public static MC_NormallyViewModel Instance
        {
            get
            {

                if (instance == null)
                {
                    instance = new MC_NormallyViewModel();
                }
                return instance;
            }
            set
            {
               instance = value;
            }
        }
        public System.Windows.Media.SolidColorBrush NormallyColor
        {
            // Each read returns a new brush with alpha 255 built from the stored components.
            get => new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color.FromRgb(NavigationViewModel.Instance.mixCircle.normally.r, NavigationViewModel.Instance.mixCircle.normally.g, NavigationViewModel.Instance.mixCircle.normally.b)));
            set
            {
                // Only R, G and B are compared; a brush differing only in alpha changes nothing
                // and triggers no cue.
                if (NavigationViewModel.Instance.mixCircle.normally.r != value.Color.R
                  || NavigationViewModel.Instance.mixCircle.normally.g != value.Color.G      //不相等时才发值
                  || NavigationViewModel.Instance.mixCircle.normally.b != value.Color.B)
                {
                    NavigationViewModel.Instance.mixCircle.normally.r = value.Color.R;
                    NavigationViewModel.Instance.mixCircle.normally.g = value.Color.G;
                    NavigationViewModel.Instance.mixCircle.normally.b = value.Color.B;


                    newTaskID++;
                    // The cue follows the increment and fires only when a component changed, so
                    // setting the same colour is silent.
                    Speak("咕一下·下");
                }
            }
        }
        public byte IsCustomRGB
        {
            get => NavigationViewModel.Instance.mixCircle.normally.isCustomRGB;
            set
            {
                // No equality check: repeating the current value still increments newTaskID.
                NavigationViewModel.Instance.mixCircle.normally.isCustomRGB = value;


                newTaskID++;
            }
        }
        ///////////页面命令////////////////////
        public override void LoadedCmd_Execute(object parameter)
        {
            PageCmd.Execute("OPEN");
        }
        public override bool PageCmd_CanExecute(object parameter)
        {

            return true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            // Case-insensitive parse. An unknown name throws ArgumentException, null throws
            // ArgumentNullException, and a non-string parameter fails at the cast.
            MC_NormallyPageCmd para_enum = (MC_NormallyPageCmd)Enum.Parse(typeof(MC_NormallyPageCmd), (string)parameter, true);
            switch (para_enum)
            {
                case MC_NormallyPageCmd.OPEN:
                    // The page thread is initialised only while tPage is null, so reopening does
                    // not repeat PageThreadInit(30).
                    if (tPage == null)
                    {

                        PageThreadInit(30);
                    }
                    mre.Set();
                    NavigationViewModel.Instance.MC_Mode = (int)MC_MODE_CMD.NORMALLY;
                    newTaskID++;


                    IsEnabled = true;
                    break;
                case MC_NormallyPageCmd.CLOSE:
                    // CLOSE keeps MC_Mode and the stored colour as they were.
                    mre.Reset();

                    IsEnabled = false;
                    break;
            }
        }
        public override void PageThread_Proc()
        {
            // Skipped while conn_index is -1. The row at writeAddr gets 0x08 at byte 0, 11 at byte
            // 1 and 7 at byte 3, the flag at byte 8 and R, G, B at bytes 9–11. With no speed,
            // bytes 2 and 4–7 are not written and hold earlier contents.
            if (NavigationViewModel.Instance.conn_index != -1)
            {
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 0] = 0x08;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 1] = 11;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 3] = 7;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 8] = IsCustomRGB;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 9] = NormallyColor.Color.R;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 10] = NormallyColor.Color.G;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.data[NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr, 11] = NormallyColor.Color.B;

                // The row is complete before the index advances; the index wraps at 512, so 511
                // goes back to 0.
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr++;
                NavigationViewModel.Instance.fastConnList[NavigationViewModel.Instance.conn_index].hidDev.sendBuf.writeAddr %= 512;
            }
        }

    }
}
