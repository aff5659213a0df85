namespace PDF.Controls.Editing
{
    /// <summary>What the page content's editors share: the step of a turn that the properties pane offers.</summary>
    public static class AcroObjectEditor
    {
        /// <summary>A quarter turn, in degrees (PageElementEditor.Rotate takes a positive angle as counterclockwise).</summary>
        public const double RotateAngle = 90;
    }
}
