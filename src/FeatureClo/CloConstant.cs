namespace FeatureClo
{
    /// <summary>
    /// The ids of the scripts that the plug-ins serve through GetScript.
    /// </summary>
    public static class CloConstant
    {
        /// <summary>
        /// The Clo script (CloScript2).
        /// </summary>
        public const string CloScriptName = "CloScript";

        /// <summary>
        /// The Clo script of the flash group (CloLiteScript).
        /// </summary>
        public const string CloToFlashGroupScriptName = "CloToFlashGroupScript";

        /// <summary>
        /// The Clo HID script (BankCommandController).
        /// </summary>
        public const string CloHidScriptName = "CloHidScript";
    }
}
