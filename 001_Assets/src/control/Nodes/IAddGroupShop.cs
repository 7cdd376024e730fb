/*
 * Declares read access to an untyped IList of items.
 */
using System.Collections;

public interface IAddGroupShop
{
	IList Items { get; }
}
