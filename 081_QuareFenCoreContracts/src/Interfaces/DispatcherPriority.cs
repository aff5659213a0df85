namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// Larger values run sooner: Send (10) is highest, Inactive (0) is never processed unless
    /// explicitly invoked, Invalid (-1) is not a usable priority. The numbers match the WPF
    /// dispatcher ordering, so keep them unchanged if values are cast across to it.
    /// </summary>
    public enum DispatcherPriority
    {
        /// <summary>
        /// Invalid - the given priority is not valid.
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// Inactive - the queue will not be processed with this priority unless explicitly invoked.
        /// </summary>
        Inactive = 0,

        /// <summary>
        /// SystemIdle - the queue is processed when the system chooses to invoke it.
        /// </summary>
        SystemIdle = 1,

        /// <summary>
        /// ApplicationIdle - Reserved for internal framework use.
        /// </summary>
        ApplicationIdle = 2,

        /// <summary>
        /// ContextIdle - Reserved for internal framework use.
        /// </summary>
        ContextIdle = 3,

        /// <summary>
        /// Background - the queue is processed after all other buffered work, including Loaded, is completed.
        /// Generally this work is mostly UI rendering.
        /// </summary>
        Background = 4,

        /// <summary>
        /// Input - the queue is processed after all buffered work, including Send, is processed.
        /// The queue is also processed whenever input is received.
        /// </summary>
        Input = 5,

        /// <summary>
        /// Loaded - the queue is processed after all buffered work is processed except for work populated with
        /// with Background or lower priority.  The queue is also processed after layout is complete.
        /// Layout occurs soon after all Send, Normal, DataBind, Input, Loaded, and Render work has been processed.
        /// </summary>
        Loaded = 6,

        /// <summary>
        /// After Render, completion of WPF layout has happened to elements with an updated layout slot.
        /// </summary>
        Render = 7,

        /// <summary>
        /// Used for data bind operations, that occur at a priority slightly higher than Normal.
        /// </summary>
        DataBind = 8,

        /// <summary>
        /// Do this operation as soon as possible.  This is the default priority.
        /// </summary>
        Normal = 9,

        /// <summary>
        /// Do this work as soon as possible.  This is the highest priority, and will starve all other
        /// work if present of CPU time.  Use sparingly.
        /// </summary>
        Send = 10,
    }
}
