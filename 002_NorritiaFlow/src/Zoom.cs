#region Using directives

#if CODE_ANALYSIS
using System.Diagnostics.CodeAnalysis;

#endif

using System.ComponentModel;

using System;
using System.Text;

#endregion

namespace Norritia.Flow
{
    /// <summary>
    /// Defines anisometric zoom coefficients of a Graph.
    /// </summary>
    [Serializable()]
    [TypeConverter(typeof(ZoomConverter))]
    public class Zoom : ICloneable
    {
        /// <summary>
        /// Returns new Zoom with default X and Y values initialized.
        /// </summary>
        public Zoom()
        {
            this.Reset();
        }

        /// <summary>
        /// Returns new Zoom with defined X and Y values.
        /// </summary>
        public Zoom(float X, float Y)
        {
            if (X <= 0 || Y <= 0) throw(new AddFlowException(Properties.Resources.ZoomMustBePositive));
            this.x = X;
            this.y = Y;
        }

        /// <summary>
        /// Returns new Zoom from string format: "X; Y".
        /// </summary>
        public Zoom(string format)
        {
            string[] array = format.Split(new char[] {';'});
            float tmpf = System.Convert.ToSingle(array[0]);
            float tmpt = System.Convert.ToSingle(array[1]);
            if (tmpf <= 0 || tmpt <= 0) throw(new AddFlowException(Properties.Resources.ZoomMustBePositive));
            this.x = tmpf;
            this.y = tmpt;
        }

        /// <summary>
        /// Returns a copy of Zoom.
        /// </summary>
        public Object Clone()
        {
            return new Zoom(this.x, this.y);
        }

        /// <summary>
        /// Returns a string that represents the current Zoom.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder("");
            sb.Append(this.X + "; " + this.Y);
            return sb.ToString();
        }

        /// <summary>
        /// Gets or sets the X value of Zoom.
        /// </summary>
        [DefaultValue(1)]
        [NotifyParentProperty(true)]
        public float X
        {
            set
            {
                if (value <= 0) throw(new AddFlowException(Properties.Resources.ZoomMustBePositive));
                x = value;
            }
            get
            {
                return x;
            }
        }

        /// <summary>
        /// Gets or sets the Y value of Zoom.
        /// </summary>
        [DefaultValue(1)]
        [NotifyParentProperty(true)]
        public float Y
        {
            set
            {
                if (value <= 0) throw(new AddFlowException(Properties.Resources.ZoomMustBePositive));
                y = value;
            }
            get
            {
                return y;
            }
        }

        internal bool Equals(object obj)
        {
            if (obj is Zoom)
            {
                Zoom zm = obj as Zoom;
                return x == zm.x && y == zm.y;
            }
            return false;
        }

        internal void Reset()
        {
            x = 1;
            y = 1;
        }

        internal bool IsDefault()
        {
            return x == 1 && y == 1;
        }

        // Champs
        private float x;
        private float y;
    }
}
