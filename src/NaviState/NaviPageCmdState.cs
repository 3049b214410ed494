/*
 * Wraps one NaviPageCMD value in a plain get/set property that raises no change notification.
 */
namespace NaviState
{
    class NaviPageCmdState
    {
        private RenraDex.LightSync.NaviPageCMD _naviCmd;
        public RenraDex.LightSync.NaviPageCMD NaviCmd
        {
            get { return _naviCmd; }
            set { _naviCmd = value; }
        }
    }
}
