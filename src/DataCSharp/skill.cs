/*
 * Gives the partial class skill an empty public parameterless constructor.
 */
using UnityEngine;

namespace DataCSharp
{
    partial class skill
    {
        public skill() {
        }
    }
}
