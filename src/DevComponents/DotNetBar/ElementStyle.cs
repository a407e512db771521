/*
 * An element style component that declares no members of its own.
 */
using System.ComponentModel;

namespace DevComponents.DotNetBar
{
    public class ElementStyle : Component
    {
    }
}
