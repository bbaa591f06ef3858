/*
 * Lets designers and the property grid handle Arrow. The arrow expands into sub-properties,
 * converts to and from the text form of Arrow.ToString, and converts to an InstanceDescriptor
 * naming the four-argument constructor so generated code can rebuild it. Parse failures are
 * reported as AddFlowException. CreateInstance assembles a new Arrow from edited sub-property
 * values, and GetCreateInstanceSupported makes the grid use it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using Norritia.Flow.Properties;

namespace Norritia.Flow
{
	//================
	// Arrow Converter
	//================
	internal class ArrowConverter : ExpandableObjectConverter
	{
		//========
		// Arrow
		//======== 
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// An InstanceDescriptor lets designer code serialization emit a constructor call
			// instead of setting each property.
			if(destinationType == typeof(InstanceDescriptor))
				return true;
			return base.CanConvertTo(context, destinationType);
		}
          
		//========
		// Arrow
		//======== 
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if(sourceType == typeof(string))
				return true;
			return base.CanConvertFrom(context, sourceType);
		}
          
		//========
		// Arrow
		//======== 
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo info, object value)
		{
			object obj;
			if(value is string)                                          
			{                      
				try
				{
					// Any exception from parsing, such as missing parts or unknown names, becomes
					// an AddFlowException with the ArgumentsNotValid message; the original
					// exception is not kept as its inner exception.
					obj =  new Arrow((string)value); 
				}
				catch
				{throw new AddFlowException(Resources.ArgumentsNotValid);}              
			}
			else
				return base.ConvertFrom(context, info, value);
			return obj;
		}
        
		//========
		// Arrow
		//======== 
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(value is Arrow)
			{
				Arrow arr = value as Arrow;
				if (destinationType == typeof(string))                    
				{                                                       
					return (arr.ToString());                
				}
				if(destinationType == typeof(InstanceDescriptor))
				{
					// The values must follow the order of propTypeArr and the constructor's
					// parameters. GetConstructor returns null if no public constructor matches
					// those types.
					object[] propArr = new object[]{arr.Style, arr.Size, arr.Angle, arr.Filled};                              
					Type[] propTypeArr = new Type[]{typeof(ArrowStyle), typeof(ArrowSize), typeof(ArrowAngle), typeof(bool)};
					
					ConstructorInfo constructorInfo = typeof(Arrow).GetConstructor(propTypeArr);
					return new InstanceDescriptor(constructorInfo, propArr);
				}
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
        
		//========
		// Arrow
		//======== 
		public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
		{
			// The keys are the property names. A missing key yields null, and unboxing null to
			// these value types throws NullReferenceException.
			return new Arrow((ArrowStyle)propertyValues["Style"], (ArrowSize)propertyValues["Size"], 
				(ArrowAngle)propertyValues["Angle"], (bool)propertyValues["Filled"]);
		}
       
		//========
		// Arrow
		//======== 
		public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
		{
			// Returning true makes the property grid rebuild the arrow through CreateInstance
			// after a sub-property edit, rather than changing it in place.
			return true;
		}    
	}
}
