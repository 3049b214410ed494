/*
 * Gives XAML bindings one place to reach the XKL68 keyboard's view models, one property per view
 * model. Each getter returns its type's static Instance from the RenraDex.Keyboard.XKL68
 * namespace, so the locator keeps no state of its own. Any number of locator objects can be
 * created, and bindings through any of them reach the same shared objects.
 */
using RenraDex.Keyboard.XKL68;

namespace RenraDex.XKL68.Helpers
{
    /// <summary>
    /// This class contains static references to all the view models in the
    /// application and provides an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Like every property below, this is read-only and looks up Instance on each get, so a
        /// binding always sees whatever Instance currently holds.
        /// </summary>
        public NavigationViewModel NavigationViewModel
        {
            // The fully qualified name fixes the lookup to the XKL68 keyboard namespace.
            get { return RenraDex.Keyboard.XKL68.NavigationViewModel.Instance; }
        }
        public ComboKeyProgViewModel ComboKeyProgViewModel
        {
            get { return RenraDex.Keyboard.XKL68.ComboKeyProgViewModel.Instance; }
        }
        public CBKTrigViewModel CBKTrigViewModel
        {
            get { return RenraDex.Keyboard.XKL68.CBKTrigViewModel.Instance; }
        }
        public CBKModViewModel CBKModViewModel
        {
            get { return RenraDex.Keyboard.XKL68.CBKModViewModel.Instance; }
        }
        public CBKProgViewModel CBKProgViewModel
        {
            get { return RenraDex.Keyboard.XKL68.CBKProgViewModel.Instance; }
        }
        public CBKMediaViewModel CBKMediaViewModel
        {
            get { return RenraDex.Keyboard.XKL68.CBKMediaViewModel.Instance; }
        }
        /// <summary>
        /// Full-key programming has its own view model, separate from the combo-key ones above.
        /// </summary>
        public FullKeyProgViewModel FullKeyProgViewModel
        {
            get { return RenraDex.Keyboard.XKL68.FullKeyProgViewModel.Instance; }
        }
        public KeyLayerViewModel KeyLayerViewModel
        {
            get { return RenraDex.Keyboard.XKL68.KeyLayerViewModel.Instance; }
        }
        public ModModeViewModel ModModeViewModel
        {
            get { return RenraDex.Keyboard.XKL68.ModModeViewModel.Instance; }
        }
        public ProgModeViewModel ProgModeViewModel
        {
            get { return RenraDex.Keyboard.XKL68.ProgModeViewModel.Instance; }
        }
        public MediaModeViewModel MediaModeViewModel
        {
            get { return RenraDex.Keyboard.XKL68.MediaModeViewModel.Instance; }
        }
        public AboutViewModel AboutViewModel
        {
            get { return RenraDex.Keyboard.XKL68.AboutViewModel.Instance; }
        }
        public SettingViewModel SettingViewModel
        {
            get { return RenraDex.Keyboard.XKL68.SettingViewModel.Instance; }
        }
    }
}
