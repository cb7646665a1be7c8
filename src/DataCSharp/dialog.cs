/*
 * Declares an internal class holding no state, with only an empty public parameterless
 * constructor.
 */
using UnityEngine;

namespace DataCSharp
{
    class dialog
    {
        public dialog()
        {
        }
    }
}
