using System.Reflection;
using System;
using System.Runtime.Serialization;


namespace Valbezo.Game
{
  /// <summary>
  /// Resolves saved type names against this assembly first, so saves written by another build's
  /// assembly still load. Only allowed types pass.
  /// </summary>
  public sealed class VersionDeserializationBinder : SerializationBinder
  {
    public override Type BindToType(string assemblyName, string typeName)
    {
      // Returning null leaves resolution to the formatter's default.
      if ( !string.IsNullOrEmpty( assemblyName ) && !string.IsNullOrEmpty( typeName ) )
      {
        Type typeToDeserialize = null;

        string requestedAssemblyName = assemblyName;
        assemblyName = Assembly.GetExecutingAssembly().FullName;

        // The following line of code returns the type. 
        typeToDeserialize = Type.GetType( String.Format( "{0}, {1}", 
          typeName, assemblyName));

        if (typeToDeserialize == null)
        {
          typeToDeserialize = Type.GetType( String.Format( "{0}, {1}",
            typeName, requestedAssemblyName));
        }

        if (typeToDeserialize == null || !IsAllowedType(typeToDeserialize))
        {
          // Thrown inside Deserialize. Load catches it and reports FileNotExist.
          throw new SerializationException(String.Format("Type not allowed in save data: {0}", typeName));
        }

        return typeToDeserialize;
      }

      return null;
    }

    /// <summary>
    /// Arrays are checked by element type and generics by every argument. Then a type passes if it
    /// is from this assembly, or if it is a core-library primitive, enum, string, object
    /// (the value type of the save's dictionaries) or System.Collections.Generic type.
    /// </summary>
    private static bool IsAllowedType(Type type)
    {
      if (type.IsArray)
      {
        return IsAllowedType(type.GetElementType());
      }

      if (type.IsGenericType)
      {
        foreach (Type argument in type.GetGenericArguments())
        {
          if (!IsAllowedType(argument))
          {
            return false;
          }
        }
      }

      if (type.Assembly == Assembly.GetExecutingAssembly())
      {
        return true;
      }

      if (type.Assembly != typeof(object).Assembly)
      {
        return false;
      }

      return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(object)
        || type.Namespace == "System.Collections.Generic";
    }
  }
}
