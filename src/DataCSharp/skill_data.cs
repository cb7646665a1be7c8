using Tables;
using System.Collections.Generic.extend;

namespace DataCSharp
{
    partial class skill_data
    {
    }
}
