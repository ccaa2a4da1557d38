/*
 * Makes the button-list device build an interlock list, then exposes that list's current value and
 * mode switching, logging each step.
 */
namespace SOLNOTEC.SDK.Device
{
    using SOLNOTEC.BaseClass;
    using SOLNOTEC.SDK.Extension;

    public class CPLLCSDKDeviceListInterlock : CPLLCSDKDeviceButtonList
    {
        public CPLLCSDKDeviceListInterlock(ICPLLCOwner owner, SOLNOTECListButtonsDevice device, string item, int number = 10) : base(owner, device, item, number) { }

        protected override CPLLCSDKExtensionUIButtonList newList(string item, int number)
        {
            this.onConsole?.Invoke($"[{this.ioOwner().Name}]  create interlock list = {item} buttons = {number}");
            return new CPLLCSDKExtensionUIListInterlock(this.device(), this.extension().coverType, 100, item, number);
        }

        /// <summary>
        /// Empty string when _list is null, not an interlock list, or its Current is null.
        /// </summary>
        public string Current => (this._list as CPLLCSDKExtensionUIListInterlock)?.Current ?? string.Empty;

        public void setMode(string mode)
        {
            // Logs even when _list is not an interlock list, in which case setMode is skipped.
            this.onConsole?.Invoke($"[{this.ioOwner().Name}]  set interlock mode in {mode}");
            (this._list as CPLLCSDKExtensionUIListInterlock)?.setMode(mode);
        }
    }
}
