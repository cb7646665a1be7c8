
namespace DataCSharp
{
    partial class skill_data
    {
    }
}
