/*
 * Converts Zoom values for the designer and property grid. It parses an "X; Y" string into a Zoom,
 * and writes a Zoom back either as that string or as an InstanceDescriptor that names the
 * two-float constructor. It also rebuilds a Zoom from the edited X and Y sub-properties. Every
 * path creates the Zoom through its constructors, so values of zero or below throw.
 */
#region Using directives

using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;

#endregion

namespace Norritia.Flow
{
    internal class ZoomConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor)) return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string)) return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, Object value)
        {
            // modification a partir du formateur (la chaine vient du designer)
            if (value is string)
            {
                // The wrapper turns every failure into the same ArgumentsNotValid error. This
                // covers a missing ';', a part that is not a number, and a value at or below zero:
                // "2; 0" parses but then fails the positivity check.
                try
                {
                    return new Zoom((string)value);
                }
                catch
                {
                    // exception si mauvais format
                    throw(new AddFlowException(Properties.Resources.ArgumentsNotValid));
                }
            }
            else return base.ConvertFrom(context, info, value);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type
                                         destinationType)
        {
            if (value is Zoom)
            {
                Zoom zoom = value as Zoom;
                if (destinationType == typeof(string)) return zoom.ToString();
                if (destinationType == typeof(InstanceDescriptor))
                {
                    // These two arrays give the serializer the Zoom(float, float) constructor and
                    // the current X and Y values to pass to it.
                    object[] vars = new object[2];
                    Type[] sizes = new Type[2];
                    // Indique le constructeur et ses parametres
                    ConstructorInfo ci;
                    vars[0] = zoom.X;
                    vars[1] = zoom.Y;
                    sizes[0] = typeof(float);
                    sizes[1] = typeof(float);
                    ci = typeof(Zoom).GetConstructor(sizes);
                    return new InstanceDescriptor(ci, vars);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override Object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Both entries must be boxed floats, or the unboxing cast throws.
            return new Zoom((float)propertyValues["X"], (float)propertyValues["Y"]);
        }

        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            // Returning true makes the property grid build a new Zoom through CreateInstance after
            // an X or Y edit.
            return true;
        }
    }
}
