using System;

namespace Norritia.Flow
{
    public partial class Shape
    {
        /// <summary>
        /// Signature of method which is invoked before changes are carried out on an object.
        /// </summary>
        internal delegate void BeforeChangeEventHandler(System.Object sender, System.EventArgs e);

        /// <summary>
        /// Signature of method which is invoked after changes are carried out on an object.
        /// </summary>
        internal delegate void AfterChangeEventHandler(System.Object sender, System.EventArgs e);

        /// <summary>
        /// Invoked before changes are carried out on an object.
        /// </summary>
        internal event BeforeChangeEventHandler BeforeChange;

        /// <summary>
        /// Invoked after changes are carried out on an object.
        /// </summary>
        internal event AfterChangeEventHandler AfterChange;
    }
}
