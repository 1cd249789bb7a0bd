/*
 * Checks that compiling Sample leaves attributes with the expected flags in its metadata. Each
 * test reflects one member, Attribute finds its single attribute of a given type name in Sample's
 * own assembly, and Field reads a public field of that attribute. Tests calling only Attribute
 * pass when that lookup succeeds.
 */
using System.Reflection;
using Example;
using Xunit;

// Reads the example's compiled metadata; the attribute types are internal, so they are found by name.
public class AttributeTests
{
    static readonly Type Sample = typeof(Sample);

    static object Attribute(ICustomAttributeProvider on, string name)
    {
        // Single fails the test when no attribute, or more than one, has that name.
        var attribute = on.GetCustomAttributes(false).Single(a => a.GetType().Name == name);
        Assert.Equal(Sample.Assembly, attribute.GetType().Assembly);
        return attribute;
    }

    static object? Field(object attribute, string name) => attribute.GetType().GetField(name)!.GetValue(attribute);

    [Fact]
    public void NullableFlags()
    {
        Assert.Equal(new byte[] { 2 }, Field(Attribute(Sample.GetField("Name")!, "NullableAttribute"), "NullableFlags"));
        // Byte 1 marks the List itself non-nullable, then 2 marks its string? element annotated.
        Assert.Equal(new byte[] { 1, 2 }, Field(Attribute(Sample.GetField("Names")!, "NullableAttribute"), "NullableFlags"));
    }

    [Fact]
    public void NullableContextFlag() =>
        Assert.Equal((byte)1, Field(Attribute(Sample.GetMethod("Join")!, "NullableContextAttribute"), "Flag"));

    [Fact]
    public void NativeIntegerTransformFlags() =>
        Assert.Equal(new[] { true }, Field(Attribute(Sample.GetField("Handle")!, "NativeIntegerAttribute"), "TransformFlags"));

    [Fact]
    public void IsUnmanagedOnGenericParameter() =>
        Attribute(Sample.GetMethod("Copy")!.GetGenericArguments()[0], "IsUnmanagedAttribute");

    [Fact]
    public void EmbeddedOnSynthesizedIsReadOnly()
    {
        var isReadOnly = Attribute(Sample.GetMethod("Copy")!.GetParameters()[0], "IsReadOnlyAttribute");
        // The attribute type found on the in parameter must itself carry EmbeddedAttribute.
        Attribute(isReadOnly.GetType(), "EmbeddedAttribute");
    }
}
