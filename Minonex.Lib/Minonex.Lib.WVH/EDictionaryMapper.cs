using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Minonex.WVH.ServicePlugin;

namespace Minonex.Lib.WVH
{
	/// <summary>
	/// The proxy behind EDictionary.GetMapper: a plug-in config interface (IPluginConfig) over the
	/// dictionary. get_X reads entry "X" converted to the property type (when absent, the property's
	/// [Default], else the type's default); set_X writes it.
	/// </summary>
	internal class EDictionaryMapper : RealProxy
	{
		private EDictionary _dict;

		public EDictionaryMapper(EDictionary dict, Type type) : base(type)
		{
			_dict = dict;
		}

		public override IMessage Invoke(IMessage msg)
		{
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = (MethodInfo)call.MethodBase;
			object ret = null;
			if (method.Name.StartsWith("get_"))
			{
				DefaultAttribute d = (DefaultAttribute)Attribute.GetCustomAttribute(method.DeclaringType.GetProperty(method.Name.Substring(4)), typeof(DefaultAttribute));
				ret = Convert(_dict[method.Name.Substring(4)] ?? (d == null ? null : d.Value), method.ReturnType);
			}
			else if (method.Name.StartsWith("set_"))
				_dict[method.Name.Substring(4)] = call.InArgs[0];
			else if (method.DeclaringType == typeof(object))
				ret = method.Invoke(this, call.InArgs);
			return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
		}

		private static object Convert(object value, Type type)
		{
			if (value == null || (value is string && (string)value == "" && type != typeof(string)))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type.IsInstanceOfType(value))
				return value;
			if (type.IsEnum)
				return Enum.Parse(type, value.ToString());
			return System.Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
