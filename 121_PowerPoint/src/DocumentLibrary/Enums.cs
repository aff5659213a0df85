namespace DocumentLibrary
{
    // this is a C# version of the enumeration found in DocumentLibraryCommon.h
    public enum MediaSourceClassType
    {
        Invalid = -1,
        TempFileMediaSourceType = 0,
        /// <summary>
        /// Last marks the top of the value range; real source types lie between
        /// TempFileMediaSourceType and it.
        /// </summary>
        Last = 1000,        
    }

    public enum FillType
    {
        /// <summary>
        /// MIN_VALUE and MAX_VALUE alias real members for range checks, so NO_FILL and
        /// FILL_SHADE_RECTANGULAR share their numeric values; NO_FILL is -1 and FILL_SOLID follows
        /// at 0.
        /// </summary>
        MIN_VALUE = NO_FILL,	// For ranged type checking	
        NO_FILL = -1,		// Missing fill property	
        FILL_SOLID,			// Solid color				
        FILL_PATTERN,		// Pattern					
        FILL_TEXTURE,		// Texture					
        FILL_PICTURE,		// Picture					
        FILL_SHADE,			// Shaded fill				
        FILL_SHADE_CENTER,	// Centered shaded fill		
        FILL_SHADE_SHAPE,	// Outline to center		
        FILL_SHADE_SCALE,	// Scaling shaded fill		
        FILL_SHADE_TITLE,	// Similar to FILL_SHADE_SCALE	
        FILL_BACKGROUND,	// Background fill
        FILL_SHADE_RADIAL,	// Radial Outward fill
        FILL_SHADE_RECTANGULAR,	// Rectangular fill
        /// <summary>
        /// Adding a member after FILL_SHADE_RECTANGULAR needs MAX_VALUE moved with it, or range
        /// checks reject the new value.
        /// </summary>
        MAX_VALUE = FILL_SHADE_RECTANGULAR  // For ranged type checking	
    }

    public enum DrawStyle
    {
        /// <summary>
        /// EFillAndStroke equals EStroke | EFill, so the values act as bit flags.
        /// </summary>
        EStroke = 1,
        EFill = 2,
        EFillAndStroke = 3
    }

    public enum BackgroundFillPictureOffset
    {
        FILL_PICTURE_LEFT_OFFSET,
        FILL_PICTURE_RIGHT_OFFSET,
        FILL_PICTURE_TOP_OFFSET,
        FILL_PICTURE_BOTTOM_OFFSET,
        /// <summary>
        /// Count of the four offsets before it, usable as an array length indexed by this enum.
        /// </summary>
        FILL_PICTURE_OFFSETS_COUNT
    }

    public enum FillStyle
    {
        FILL_STYLE_NORMAL,			// Normal rendering   
        FILL_STYLE_DARKEN,			// Darken rendering   
        FILL_STYLE_DARKEN_LESS,		// Darken rendering   
        FILL_STYLE_LIGHTEN,			// Lighten rendering   
        FILL_STYLE_LIGHTEN_LESS 	// Lighten less rendering 
    }

    public enum LineDashType
    {
        // These are really from MSO, but I've duplicated them here for convenience.
        LD_NOT_SET = -1,
        /// <summary>
        /// Values after LD_SOLID count up from 0 in order, so member order must not change.
        /// </summary>
        LD_SOLID = 0,
        LD_SYS_DASH,								/* -----    */
        LD_SYS_DOT,								/* .......  */
        LD_SYS_DASH_DOT,							/* _._._._  */
        LD_SYS_DASH_DOT_DOT,						/* _.._.._  */
        LD_DOT,									/* .   .   .??*/
        LD_DASH,									/* -   -   -*/
        LD_LONG_DASH,								/* --  --  --*/
        LD_DASH_DOT,								/* - . - . - */
        LD_LONG_DASH_DOT,							/* -- .?-- . */
        LD_LONG_DASH_DOT_DOT							/* -- . .-- .*/
    }
}
