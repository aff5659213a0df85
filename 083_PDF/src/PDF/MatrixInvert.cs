namespace PDF
{
    public partial struct Matrix
    {
        /// <summary>
        /// Replaces the matrix with its inverse, so that ConvertPoint maps a converted point back: with
        /// x' = a·x + c·y + e and y' = b·x + d·y + f, the inverse divides by the determinant a·d - b·c.
        /// </summary>
        public void Invert()
        {
            double det = ScaleX * ScaleY - ShearY * ShearX;
            double scaleX = ScaleY / det;
            double shearY = -ShearY / det;
            double shearX = -ShearX / det;
            double scaleY = ScaleX / det;
            double translateX = (ShearX * TranslateY - ScaleY * TranslateX) / det;
            double translateY = (ShearY * TranslateX - ScaleX * TranslateY) / det;
            ScaleX = scaleX;
            ShearY = shearY;
            ShearX = shearX;
            ScaleY = scaleY;
            TranslateX = translateX;
            TranslateY = translateY;
        }
    }
}
