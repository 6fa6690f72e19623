/*
 * Code-behind for a Blazor page component that holds fixed demo listing data in fields: two
 * summary counts, three dropdown option lists, nullable selection fields and two lists of rental
 * units. Nothing is loaded or computed at runtime; the data lives in field initializers. The event
 * handlers either do nothing or write a line to the console. The helper methods turn a unit's
 * badge text into a background and text color pair, and turn a unit's size fields into a one-line
 * summary.
 */
using System;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;

namespace WebRealEstate.Components.Pages
{
    public partial class Home3 : ComponentBase
    {
        /// <summary>
        /// Both counts are fixed literals and are not derived from the unit lists, which hold six
        /// units between them.
        /// </summary>
        private int totalProperties = 24;
        private int totalBuildings = 8;
        
        // Form state
        private int? selectedLocation;
        /// <summary>
        /// Nullable so that "no choice made" can be held as null rather than borrowing a real
        /// option Id.
        /// </summary>
        private int? selectedPropertyType;
        private int? selectedSortOption;
        
        // Dropdown options
        private List<LocationOption> locations = new()
        {
            new() { Id = 1, Name = "Downtown" },
            new() { Id = 2, Name = "Midtown" },
            new() { Id = 3, Name = "Riverside" }
        };
        
        /// <summary>
        /// Ids run from 1 and are unique within each option list, just as in the location list
        /// above.
        /// </summary>
        private List<PropertyTypeOption> propertyTypes = new()
        {
            new() { Id = 1, Name = "Apartment" },
            new() { Id = 2, Name = "Condo" },
            new() { Id = 3, Name = "Loft" }
        };
        
        /// <summary>
        /// The sort option Ids are 1 to 4. No code in this file applies any of these orderings to
        /// the unit lists.
        /// </summary>
        private List<SortOption> sortOptions = new()
        {
            new() { Id = 1, Name = "Newest" },
            new() { Id = 2, Name = "Price: Low to High" },
            new() { Id = 3, Name = "Price: High to Low" },
            new() { Id = 4, Name = "Square Feet" }
        };
        
        // Apartment units data
        private List<PropertyUnit> parkAvenueUnits = new()
        {
            new() 
            {
                // Unit Ids are unique across both buildings, with 1 to 3 here and 4 to 6 in
                // hudsonUnits. Because of this, one Id passed to ViewUnitDetails points to a
                // single unit.
                Id = 1,
                Name = "Unit 1204",
                Price = 3250,
                Bedrooms = 2,
                Bathrooms = 1,
                SquareFeet = 850,
                ImageUrl = "https://images.unsplash.com/photo-1580587771525-78b9dba3b914?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60",
                BadgeText = "Premium",
                Amenities = new() { "Balcony", "Laundry", "Gym Access" },
                ListedDate = "2 days ago"
            },
            new() 
            {
                Id = 2,
                Name = "Unit 806",
                Price = 2950,
                Bedrooms = 1,
                Bathrooms = 1,
                SquareFeet = 650,
                ImageUrl = "https://images.unsplash.com/photo-1484154218962-a197022b5858?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60",
                BadgeText = "Pet Friendly",
                Amenities = new() { "Hardwood Floors", "Dishwasher" },
                ListedDate = "1 week ago"
            },
            new() 
            {
                Id = 3,
                Name = "Unit 1501",
                Price = 4100,
                Bedrooms = 3,
                Bathrooms = 2,
                SquareFeet = 1200,
                ImageUrl = "https://images.unsplash.com/photo-1493809842364-78817add7ffb?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60",
                BadgeText = "New Listing",
                Amenities = new() { "Doorman", "Parking", "View" },
                ListedDate = "today"
            }
        };
        
        private List<PropertyUnit> hudsonUnits = new()
        {
            new() 
            {
                // A Bedrooms value of 0 is how a studio is stored; GetUnitDescription prints
                // "Studio" for it instead of a count.
                Id = 4,
                Name = "Unit 304B",
                Price = 2700,
                Bedrooms = 0,
                Bathrooms = 1,
                SquareFeet = 500,
                ImageUrl = "https://images.unsplash.com/photo-1554469384-e58fac16e23a?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60",
                BadgeText = "Virtual Tour",
                Amenities = new() { "Roof Deck", "Bike Storage" },
                ListedDate = "3 days ago"
            },
            new() 
            {
                Id = 5,
                Name = "Unit 602",
                Price = 3400,
                Bedrooms = 2,
                Bathrooms = 2,
                SquareFeet = 950,
                ImageUrl = "https://images.unsplash.com/photo-1499892477393-f675706cbe6e?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60",
                BadgeText = "Eco-Friendly",
                Amenities = new() { "Smart Home", "Solar", "Parking" },
                ListedDate = "5 days ago"
            },
            new() 
            {
                Id = 6,
                Name = "Unit 1001",
                Price = 3800,
                Bedrooms = 2,
                Bathrooms = 1.5m,
                SquareFeet = 1050,
                ImageUrl = "https://images.unsplash.com/photo-1522708323590-d24dbb6b0267?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60",
                BadgeText = "Move-In Ready",
                Amenities = new() { "Washer/Dryer", "Storage" },
                ListedDate = "2 weeks ago"
            }
        };
        
        // Event handlers
        private void OnSearchClick()
        {
        }
        
        private void OnFiltersClick()
        {
        }
        
        private void ViewUnitDetails(int unitId)
        {
            // Only logs the Id; no unit lookup or navigation happens here.
            Console.WriteLine($"Viewing details for unit {unitId}");
        }
        
        private void ViewAllUnits(int buildingId)
        {
            Console.WriteLine($"Viewing all units for building {buildingId}");
        }
        
        private void OnPageChanged(int newPageIndex)
        {
            // The index arrives zero-based and is shifted to one-based for display, so index 0
            // prints "page 1".
            Console.WriteLine($"Navigating to page {newPageIndex + 1}");
        }
        
        private void OnContactClick()
        {
            Console.WriteLine("Contact agents clicked");
        }
        
        // Helper methods for badge colors
        private string GetBadgeBackgroundColor(string badgeText)
        {
            // The match is exact and case-sensitive, and only two badge texts get their own color.
            // Every other badge, such as "Premium" or "New Listing", falls through to white.
            return badgeText switch
            {
                "Eco-Friendly" => "#22c55e",
                "Move-In Ready" => "#2563eb",
                _ => "#ffffff"
            };
        }
        
        private string GetBadgeTextColor(string badgeText)
        {
            // Mirrors GetBadgeBackgroundColor so each badge stays readable: white text on the two
            // colored backgrounds, dark gray text on the white default.
            return badgeText switch
            {
                "Eco-Friendly" => "#ffffff",
                "Move-In Ready" => "#ffffff",
                _ => "#1f2937"
            };
        }
        
        private string GetUnitDescription(PropertyUnit unit)
        {
            // Zero bedrooms becomes "Studio"; any other value is printed as the count followed by
            // "Beds".
            var bedText = unit.Bedrooms == 0 ? "Studio" : $"{unit.Bedrooms} Beds";
            // A remainder of 0 means a whole number. The cast to int keeps a decimal value such as
            // 2.0m from printing its trailing ".0", giving "2 Baths". A fractional value such as
            // 1.5m prints as-is, giving "1.5 Baths". The plural "s" is added only above 1, so 1
            // prints "1 Bath".
            var bathText = unit.Bathrooms % 1 == 0
                ? $"{(int)unit.Bathrooms} Bath{(unit.Bathrooms > 1 ? "s" : "")}"
                : $"{unit.Bathrooms} Bath{(unit.Bathrooms > 1 ? "s" : "")}";
            
            // Unit 1001 gives "2 Beds • 1.5 Baths • 1050 sqft", and Unit 304B gives "Studio • 1
            // Bath • 500 sqft".
            return $"{bedText} • {bathText} • {unit.SquareFeet} sqft";
        }
        
        // Helper classes
        public class PropertyUnit
        {
            public int Id { get; set; }
            /// <summary>
            /// The string properties default to empty rather than null, so the badge switches and
            /// string formatting never receive null from an unset property.
            /// </summary>
            public string Name { get; set; } = string.Empty;
            public int Price { get; set; }
            public int Bedrooms { get; set; }
            /// <summary>
            /// Decimal rather than int so that half baths such as 1.5 can be stored exactly.
            /// </summary>
            public decimal Bathrooms { get; set; }
            public int SquareFeet { get; set; }
            public string ImageUrl { get; set; } = string.Empty;
            public string BadgeText { get; set; } = string.Empty;
            /// <summary>
            /// Starts as an empty list, so a unit with no amenities can be enumerated without a
            /// null check.
            /// </summary>
            public List<string> Amenities { get; set; } = new();
            public string ListedDate { get; set; } = string.Empty;
        }
        
        /// <summary>
        /// The location, property type and sort option classes all share the same Id and Name
        /// shape.
        /// </summary>
        public class LocationOption
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
        }
        
        public class PropertyTypeOption
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
        }
        
        public class SortOption
        {
            public int Id { get; set; }
            public string Name { get; set; } = string.Empty;
        }
    }
}
