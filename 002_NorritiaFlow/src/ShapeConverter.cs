/*
 * Lets designers and property grids turn a Shape into text and back, and into an
 * InstanceDescriptor for code serialization, while the ExpandableObjectConverter base shows its
 * sub-properties. Strings are parsed by the Shape string constructor. The descriptor names the
 * constructor taking a ShapeStyle and a ShapeOrientation, the same pair CreateInstance reads back
 * from edited sub-property values.
 */
using System;
using System.Reflection;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using Norritia.Flow.Properties;



namespace Norritia.Flow
{
	internal class ShapeConverter : ExpandableObjectConverter 
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) 
		{           
			// InstanceDescriptor is accepted here so that ConvertTo below is reached for code
			// generation; other targets follow the base rules.
			return destinationType == typeof(InstanceDescriptor) || base.CanConvertTo(context, destinationType);
		}

		// from string
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) 
		{
			return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
		}
		
		/// <summary>
		/// Converts the given value from string to Shape.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo info, object value) 
		{
			// Input that is not a string goes to the base converter, which accepts or rejects it
			// by its own rules.
			if (!(value is string)) 
			{
				return base.ConvertFrom(context, info, value);
			}
			
			// Any exception from parsing in the Shape constructor is replaced by an
			// AddFlowException with the resource message, so callers see one exception type.
			try 
			{
				return new Shape((string) value);
			}
			catch 
			{
				throw new AddFlowException(Resources.ArgumentsNotValid);
			}
		}

		/// <summary>
		/// Converts the given value from Shape to string or to InstanceDescriptor.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) 
		{
			if (value is Shape) 
			{
				Shape shape = value as Shape;
                if (destinationType == typeof(string))
                {
                    return shape.ToString();
                }
                else if (destinationType == typeof(InstanceDescriptor))
                {
                    // The values must be in the same order as the types, because the descriptor
                    // calls the Shape(ShapeStyle, ShapeOrientation) constructor with these
                    // arguments.
                    Object[] objs = new Object[] { shape.Style, shape.Orientation };
                    Type[] types = new Type[] { typeof(ShapeStyle), typeof(ShapeOrientation) };
                    return new InstanceDescriptor(typeof(Shape).GetConstructor(types), objs);
                }
			}

			return base.ConvertTo(context, culture, value, destinationType);
		}
        /// <summary>
        /// Rebuilds a Shape from the expanded sub-properties; the keys "Style" and "Orientation"
        /// must match the property names, and the casts require both entries to be present.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            return new Shape(
                (ShapeStyle)propertyValues["Style"],
                (ShapeOrientation)propertyValues["Orientation"]);
        }

        /// <summary>
        /// Returning true makes the property grid call CreateInstance when a sub-property changes,
        /// rather than editing the existing Shape in place.
        /// </summary>
        public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
        {
            return true;
        }

    }


}
