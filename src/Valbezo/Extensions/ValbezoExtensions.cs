/*
 * Extension methods that report whether a type is assignable to another, which is true for the
 * same type, its subclasses and implementers of an interface.
 */
using System;
using UnityEngine;

namespace Valbezo.Extensions
{
  public static class ValbezoExtensions
  {

    public static bool IsDerivedFromType<T>(this System.Type self)
    {
      return typeof(T).IsAssignableFrom(self);
    }

    public static bool IsDerivedFromType(this System.Type self, System.Type otherType)
    {
      return otherType.IsAssignableFrom(self);
    }


  }
}
