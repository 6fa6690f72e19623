/*
 * Enum of three insert kinds, New, Import and Add, valued 0, 1 and 2.
 */
namespace Business.Store;
public enum ItemInsertAddOnsTypes
{
    New,
    Import,
    Add
}
