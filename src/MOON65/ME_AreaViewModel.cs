/*
 * Runs the area-mode editing panel: loading it turns it on, and its page command either saves
 * through the shared MixEnterViewModel in AREA mode or closes the panel. Either way, the current
 * key, if there is one, is then deselected and reloaded by its column and row.
 */
using RenraDex.Helpers;
using System;

namespace RenraDex.Keyboard.MOON65
{
    public class ME_AreaViewModel : ViewModelBase
    {
        static ME_AreaViewModel _Instance = null;
        public static ME_AreaViewModel Instance
        {
            // The instance is built on the first read. Assigning null makes the next read build a
            // new one.
            get { return _Instance = _Instance ?? new ME_AreaViewModel(); }
            set { _Instance = value; }
        }
        public override void LoadedCmd_Execute(object parameter)
        {
            IsEnabled = true;
        }
        public override void PageCmd_Execute(object parameter)
        {
            string para = (string)parameter;
            // Matching ignores case, so "save" picks SAVE. A non-string or an unknown name throws.
            me_normal_page_cmd cmd = (me_normal_page_cmd)System.Enum.Parse(typeof(me_normal_page_cmd), para, true);
            switch (cmd)
            {
                // Saving leaves IsEnabled unchanged, so the panel stays open. Only CLOSE turns it
                // off.
                case me_normal_page_cmd.SAVE:
                    MixEnterViewModel.Instance.ME_Save(me_mode_t.AREA);

                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
                case me_normal_page_cmd.CLOSE:
                    IsEnabled = false;

                    if (MixEnterViewModel.Instance.curKey != null)
                    {
                        MixEnterViewModel.Instance.curKey.IsSelected = false;
                        MixEnterViewModel.Instance.ReloadKey(MixEnterViewModel.Instance.curKeyColNum, MixEnterViewModel.Instance.curKeyRowNum);
                    }
                    break;
            }
        }
    }
}
