namespace DevComponents.DotNetBar
{
    public static class BarUtilities
    {
        /// <summary>
        /// Gets or sets whether text is measured and drawn through TextRenderer instead of Graphics.
        /// </summary>
        public static bool UseTextRenderer { get; set; }
    }
}
