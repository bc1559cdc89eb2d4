/*
 * Orders the properties shown for an expandable object by a per-property integer, then by name.
 * The converter reads each property's PropertyOrderAttribute, wraps name and order in a
 * PropertyOrderPair, sorts the pairs with their own comparison, and passes the resulting names to
 * PropertyDescriptorCollection.Sort.
 */
using System;
using System.ComponentModel;
using System.Collections;

public class PropertySorter : ExpandableObjectConverter
{
    // Override GetPropertiesSupported method to indicate that this converter provides properties.
    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
        return true;
    }
    // Override the GetProperties method to return the properties. Since there is no collection
    // of properties to sort, and we don't want to implement a collection, call the static GetProperties
    // to obtain a PropertyDescriptorCollection, sort that collection, and return it.
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
    {
        // Sort the properties.
        PropertyDescriptorCollection pdc = TypeDescriptor.GetProperties(value, attributes);
        ArrayList orderedProperties = new ArrayList();
        foreach (PropertyDescriptor pd in pdc)
        {
            Attribute attribute = pd.Attributes[typeof(PropertyOrderAttribute)];
            if (attribute != null)
            {
                // If the attribute is found, then create a pair object to hold it.
                PropertyOrderAttribute poa = (PropertyOrderAttribute)attribute;
                orderedProperties.Add(new PropertyOrderPair(pd.Name, poa.Order));
            }
            else
            {
                // If no order attribute is specifed then given it an order of 0.
                orderedProperties.Add(new PropertyOrderPair(pd.Name, 0));
            }
        }
        // Lower Order sorts first, with ties broken by name; for example, orders -1, 0
        // (unattributed) and 3 list in that order.
        orderedProperties.Sort();

        ArrayList propertyNames = new ArrayList();
        foreach (PropertyOrderPair pop in orderedProperties)
        {
            propertyNames.Add(pop.Name);
        }
        // Sort puts the named properties first in the given order; every property is named here,
        // so the result is the full collection.
        return pdc.Sort((string[])propertyNames.ToArray(typeof(string)));
    }
}

/// <summary>
/// This class stores the information about properties and defines a new attribute,
/// OrderAttribute.
/// </summary>
/// 

//PropertyOrderAttribute is a class that derives from Attribute. 
//This class is used to set the order of the property on a PropertyDescriptor at run time.
[AttributeUsage(AttributeTargets.Property)]
public class PropertyOrderAttribute : Attribute
{
    private int _order;

    /// <summary>
    /// Order may be negative to sort ahead of unattributed properties, which count as 0.
    /// </summary>
    public PropertyOrderAttribute(int order)
    {
        _order = order;
    }

    public int Order
    {
        get { return _order; }
    }
}


// This class stores the order and name of the property. This is necessary so that
// the properties can be resorted once they are ordered.
public class PropertyOrderPair : IComparable
{
    private int _order;
    private string _name;

    public string Name
    {
        get { return _name; }
    }

    public PropertyOrderPair(string name, int order)
    {
        _order = order;
        _name = name;
    }

    /// <summary>
    /// Casts the argument, so comparing with any other type throws; for orders 2 and 5 the 2
    /// returns -1, and equal orders fall back to culture-aware string.Compare on names.
    /// </summary>
    public int CompareTo(object obj)
    {
        int otherOrder = ((PropertyOrderPair)obj)._order;
        if (otherOrder == _order)
        {
            // If the orders are the same then sort the strings.
            string otherName = ((PropertyOrderPair)obj)._name;
            return string.Compare(_name, otherName);
        }
        else
        {
            // This is intentionally flipped.
            if (otherOrder > _order) return -1;
            else return 1;
        }
    }
}
