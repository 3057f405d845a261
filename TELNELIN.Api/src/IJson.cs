/*
 * Contract for objects that convert themselves to and from dictionaries.
 */
using System.Collections.Generic;
using TELNELIN.Common;

public interface IJson {
  void Deserialize(Dictionary<string, object> values);
  Dictionary<string, object> Serialize();
}
