/*
 * Keeps one NaviPageCMD reference behind a property that reads and writes it with no checks.
 */
namespace RenraDex.Keyboard.GAS68 {
    class NaviPageHolder {
        public NaviPageCMD NaviPage {
            get {
                return naviPage;
            }
            set {
                naviPage = value;
            }
        }

        private NaviPageCMD naviPage;
    }
}
