using System.Windows;

namespace DocumentLibrary
{
	/// <summary>
	/// Kinds of alignment guide; the trailing comments name the attributes each kind is measured
	/// between.
	/// </summary>
	public enum PPGuideType
	{
		POSITION,//'left', 'top'
		POSITION_SLIDE,//'slidewidth', 'slideheight'
        /// <summary>
        /// distance between (left:leftBorder) and (left:Right Text Border)
        /// </summary>
		SIZE_WIDTH,//'width'
        /// <summary>
        /// distance between (bottom) and (top)
        /// </summary>
		SIZE_HEIGHT,//'height'

        /// <summary>
        /// distance between two left borders
        /// </summary>
		DISTANCE_BORDER,//'center', 'top'

        /// <summary>
        /// distance between (left:Right Text Border) and (right:leftBorder)
        /// </summary>
		DISTANCE_WIDTH,//'hspace'
        /// <summary>
        /// distance between (bottom) and (top)
        /// </summary>
        DISTANCE_HEIGHT//'vspace'
	}
}
