using System;
using DocumentLibrary;

#pragma warning disable SA1300 // Element should begin with an upper-case letter (underscored name)

#nullable disable

namespace MiraLor.Controls
{
    /// <summary>
    /// Runs getters and setters only while the current fill type is in the allowed list. Otherwise
    /// getters yield default(R), and setters skip the edit but still commit when asked.
    /// </summary>
    internal class BaseShapeFillPropertiesViewModel : BaseShapePropertiesViewModel
    {
        public BaseShapeFillPropertiesViewModel(IShapeEdit implementer)
            : base(implementer)
        {
        }

        public bool SupportsFill
        {
            get
            {
                return this.IShapeEditor?.supportsFill() ?? false;
            }
        }

        public FillType FillType
        {
            get
            {
                return this.IShapeEditor?.getFillType() ?? FillType.MIN_VALUE;
            }
        }

        public bool IsNotGroupFill
        {
            get
            {
                // Comparing with false makes a missing editor give false rather than true.
                return this.IShapeEditor?.hasGroupFill() == false;
            }
        }

        /// <summary>
        /// An empty type list means no restriction.
        /// </summary>
        protected R GetShapeFillProperty<R>(Func<R> getter, params FillType[] types)
        {
            if (!this.CheckImplementer(types))
            {
                return default(R);
            }

            return getter();
        }

        /// <summary>
        /// This function is meant to set the <see cref="IShapeEdit"/>'s shape's fill properties
        /// If the <paramref name="commit"/> parameter is true, after executing the <paramref name="setter"/> action
        /// the Implementer <see cref="IShapeEdit"/> will commit the changes to the shape,
        /// so that after the call it will not notify the parent dialog about any changes
        /// otherwise it will notify it and the parent dialog needs to commit the changes to the shape (or discard them)
        /// </summary>
        /// <remarks>
        /// If this function commits the changes (<paramref name="commit"/> is true),
        /// then the call of this function will be saved in the undo stack
        /// </remarks>
        /// <param name="setter">The action that actually sets the <see cref="IShapeEdit"/>'s shape's properties</param>
        /// <param name="commit">If the shape change needs to be committed</param>
        /// <param name="types">The fill types to check before executing the <paramref name="setter"/></param>
        protected void SetShapeFillProperty(Action setter, bool commit, params FillType[] types)
        {
            this.SetShapeFillProperty<int>(() =>
            {
                setter();
                // The dummy result lets the Action overload reuse the Func path.
                return 0;
            }, commit, types);
        }

        /// <summary>
        /// This function is meant to set the <see cref="IShapeEdit"/>'s shape's fill properties
        /// If the <paramref name="commit"/> parameter is true, after executing the <paramref name="setter"/> action
        /// the Implementer <see cref="IShapeEdit"/> will commit the changes to the shape,
        /// so that after the call it will not notify the parent dialog about any changes
        /// otherwise it will notify it and the parent dialog needs to commit the changes to the shape (or discard them)
        /// </summary>
        /// <remarks>
        /// If this function commits the changes (<paramref name="commit"/> is true),
        /// then the call of this function will be saved in the undo stack
        /// </remarks>
        /// <param name="setter">The function that actually sets the <see cref="IShapeEdit"/>'s shape's properties</param>
        /// <param name="commit">If the shape change needs to be committed</param>
        /// <param name="types">The fill types to check before executing the <paramref name="setter"/></param>
        /// <typeparam name="R">The type of the <paramref name="setter"/> return value</typeparam>
        protected R SetShapeFillProperty<R>(Func<R> setter, bool commit, params FillType[] types)
        {
            try
            {
                return this.ChangeShape(() =>
                {
                    // The type check runs inside ChangeShape, so even a skipped setter goes
                    // through the shape change.
                    return this.GetShapeFillProperty(setter, types);
                });
            }
            finally
            {
                // Being in finally, the commit happens even when the setter throws or the type
                // check skipped it.
                if (commit)
                {
                    this.CommitChange();
                }
            }
        }

        /// <summary>
        /// An empty list always passes. Otherwise the current fill type must be listed.
        /// </summary>
        private bool CheckImplementer(params FillType[] types)
        {
            return (types != null && types.Length == 0)
                || Array.IndexOf(types, this.FillType) != -1;
        }
    }
}
