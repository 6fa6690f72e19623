/*
 * Renders one complete rental-listings page, from the doctype through the closing body tag, as a
 * Blazor component. Most of the page is fixed HTML held in string constants and inserted as raw
 * markup. Only the outer html and body elements, the search section wrapper, the listings
 * container and the dropdowns are built element by element. BuildRenderTree calls
 * RenderSearchSection and then RenderListings, and both of them call RenderSelect. All these
 * methods write into one RenderTreeBuilder, and each one uses its own fixed range of sequence
 * numbers so that no two code positions share a number.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;


namespace WebRealEstate.Components.Pages
{
    /// <summary>
    /// The router serves this component at the /Home2 path; it takes no route parameters and has no
    /// component parameters.
    /// </summary>
    [Route("/Home2")]
    public class Home2 : ComponentBase
    {
        /// <summary>
        /// Inserted between two adjacent option elements, never before the first one, so the
        /// dropdowns keep the same line breaks and indentation as hand-written markup; for example,
        /// three options get two separators.
        /// </summary>
        private const string OptionSeparator = "\r\n                            ";

        /// <summary>
        /// Raw head element holding the charset and viewport meta tags, the title, the external
        /// stylesheet and script references, and a style block; the property-card hover lift and
        /// the badge pill shape used by the listing cards below are defined only here.
        /// </summary>
        private const string HeadMarkup = "<head><meta charset=\"UTF-8\">\r\n    <meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\">\r\n    <title>Prime Real Estate - Rental Listings</title>\r\n    <script src=\"https://cdn.tailwindcss.com\"></script>\r\n    <link href=\"https://fonts.googleapis.com/css2?family=Roboto:wght@300;400;500;700&display=swap\" rel=\"stylesheet\">\r\n    <link rel=\"stylesheet\" href=\"https://cdn.jsdelivr.net/npm/mdi/font@6.4.95/css/materialdesignicons.min.css\">\r\n    \r\n    <link rel=\"stylesheet\" href=\"https://cdn3.devexpress.com/jslib/21.2.5/css/dx.light.css\">\r\n    <style>\r\n        .property-card {\r\n            transition: all 0.3s ease;\r\n        }\r\n\r\n            .property-card:hover {\r\n                transform: translateY(-5px);\r\n                box-shadow: 0 10px 20px rgba(0,0,0,0.1);\r\n            }\r\n\r\n        .slick-slide {\r\n            padding: 0 10px;\r\n        }\r\n\r\n        .slick-list {\r\n            margin: 0 -10px;\r\n        }\r\n\r\n        .dx-tile {\r\n            border-radius: 8px;\r\n        }\r\n\r\n        .badge {\r\n            display: inline-block;\r\n            padding: 0.25rem 0.5rem;\r\n            border-radius: 9999px;\r\n            font-size: 0.75rem;\r\n            font-weight: 500;\r\n        }\r\n    </style></head>\r\n";

        /// <summary>
        /// Top header with the logo, the desktop navigation links and the sign-in and menu buttons;
        /// its trailing whitespace keeps the emitted spacing before the search section.
        /// </summary>
        private const string HeaderMarkup = "<header class=\"bg-white shadow-sm\"><div class=\"container mx-auto px-4 py-4 flex justify-between items-center\"><div class=\"flex items-center space-x-2\"><i class=\"mdi mdi-home-city text-3xl text-blue-600\"></i>\r\n                <h1 class=\"text-xl font-bold text-gray-800\">Prime Real Estate</h1></div>\r\n            <nav class=\"hidden md:flex space-x-8\"><a href=\"#\" class=\"text-blue-600 font-medium\">Home</a>\r\n                <a href=\"#\" class=\"text-gray-600 hover:text-blue-600\">Properties</a>\r\n                <a href=\"#\" class=\"text-gray-600 hover:text-blue-600\">Agents</a>\r\n                <a href=\"#\" class=\"text-gray-600 hover:text-blue-600\">About</a>\r\n                <a href=\"#\" class=\"text-gray-600 hover:text-blue-600\">Contact</a></nav>\r\n            <div class=\"flex items-center space-x-4\"><button class=\"bg-blue-600 hover:bg-blue-700 text-white px-4 py-2 rounded-md font-medium\">\r\n                    Sign In\r\n                </button>\r\n                <button class=\"md:hidden text-gray-600\"><i class=\"mdi mdi-menu text-2xl\"></i></button></div></div></header>\r\n\r\n    \r\n    ";

        /// <summary>
        /// Hero heading inside the search section; the trailing whitespace indents the subtitle
        /// that follows.
        /// </summary>
        private const string HeroTitleMarkup = "<h1 class=\"text-3xl md:text-4xl font-bold mb-4\">Find Your Perfect Rental Home</h1>\r\n                ";

        /// <summary>
        /// Hero subtitle; it is emitted directly after the title and before the white search bar
        /// opened in RenderSearchSection.
        /// </summary>
        private const string HeroSubtitleMarkup = "<p class=\"text-lg mb-8\">Discover beautiful apartments in the city's finest buildings</p>\r\n                ";

        /// <summary>
        /// Search button placed after the two dropdowns inside the search bar; it has no handler,
        /// so clicking it does nothing on the server side.
        /// </summary>
        private const string SearchButtonMarkup = "<button class=\"bg-blue-600 hover:bg-blue-700 text-white p-3 rounded font-medium\"><i class=\"mdi mdi-magnify mr-1\"></i> Search\r\n                    </button>";

        /// <summary>
        /// Heading and count line for the listings toolbar; the counts are literal text and do not
        /// change with the buildings or cards rendered below.
        /// </summary>
        private const string ListingSummaryMarkup = "<div class=\"mb-4 md:mb-0\"><h2 class=\"text-xl font-semibold text-gray-800\">Available Units</h2>\r\n                    <p class=\"text-gray-600\">Showing 24 properties across 8 buildings</p></div>\r\n                ";

        /// <summary>
        /// Filters button that follows the sort dropdown inside the toolbar's right-hand flex
        /// group.
        /// </summary>
        private const string FiltersButtonMarkup = "<button class=\"p-2 bg-white border rounded text-gray-700 hover:bg-gray-50\"><i class=\"mdi mdi-filter-variant\"></i> Filters\r\n                    </button>";

        /// <summary>
        /// First building block: a heading row with location and rating, then a responsive grid of
        /// three unit cards, each with an image, a corner label, price, size line, feature badges
        /// and a details button, followed by a view-all button.
        /// </summary>
        private const string ParkAvenueMarkup = "<div class=\"mb-12\"><div class=\"flex items-center mb-6\"><div class=\"flex-shrink-0 mr-4\"><i class=\"mdi mdi-office-building-outline text-4xl text-blue-600\"></i></div>\r\n                <div><h2 class=\"text-2xl font-bold text-gray-800\">1 Park Avenue</h2>\r\n                    <div class=\"flex items-center text-gray-600\"><i class=\"mdi mdi-map-marker-outline mr-1\"></i>\r\n                        <span>Downtown, Financial District</span>\r\n                        <span class=\"mx-2\">•</span>\r\n                        <i class=\"mdi mdi-star text-yellow-400 mr-1\"></i>\r\n                        <span>4.8 (124 reviews)</span></div></div></div>\r\n\r\n            \r\n            <div class=\"grid grid-cols-1 md:grid-cols-2 lg:grid-cols-3 gap-6\"><div class=\"bg-white rounded-lg shadow-md overflow-hidden property-card\"><div class=\"relative\"><img src=\"https://images.unsplash.com/photo-1580587771525-78b9dba3b914?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60\" alt=\"Apartment\" class=\"w-full h-48 object-cover\">\r\n                        <div class=\"absolute top-0 left-0 bg-blue-600 text-white px-2 py-1 m-2 rounded text-sm font-medium\">\r\n                            Premium\r\n                        </div></div>\r\n                    <div class=\"p-4\"><div class=\"flex justify-between items-start mb-2\"><h3 class=\"text-xl font-semibold text-gray-800\">Unit 1204</h3>\r\n                            <div class=\"text-xl font-bold text-blue-600\">$3,250/mo</div></div>\r\n                        <p class=\"text-gray-600 mb-4\">2 Beds • 1 Bath • 850 sqft</p>\r\n                        <div class=\"flex flex-wrap gap-2 mb-4\"><span class=\"badge bg-blue-100 text-blue-800\">Balcony</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Laundry</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Gym Access</span></div>\r\n                        <div class=\"flex justify-between items-center\"><div><i class=\"mdi mdi-clock-outline text-gray-400 mr-1\"></i>\r\n                                <span class=\"text-sm text-gray-500\">Listed 2 days ago</span></div>\r\n                            <button class=\"text-blue-600 hover:text-blue-800 font-medium\">\r\n                                View Details <i class=\"mdi mdi-chevron-right\"></i></button></div></div></div>\r\n\r\n                \r\n                <div class=\"bg-white rounded-lg shadow-md overflow-hidden property-card\"><div class=\"relative\"><img src=\"https://images.unsplash.com/photo-1484154218962-a197022b5858?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60\" alt=\"Apartment\" class=\"w-full h-48 object-cover\">\r\n                        <div class=\"absolute top-0 right-0 bg-white text-gray-800 px-2 py-1 m-2 rounded text-sm font-medium\">\r\n                            Pet Friendly\r\n                        </div></div>\r\n                    <div class=\"p-4\"><div class=\"flex justify-between items-start mb-2\"><h3 class=\"text-xl font-semibold text-gray-800\">Unit 806</h3>\r\n                            <div class=\"text-xl font-bold text-blue-600\">$2,950/mo</div></div>\r\n                        <p class=\"text-gray-600 mb-4\">1 Bed • 1 Bath • 650 sqft</p>\r\n                        <div class=\"flex flex-wrap gap-2 mb-4\"><span class=\"badge bg-blue-100 text-blue-800\">Hardwood Floors</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Dishwasher</span></div>\r\n                        <div class=\"flex justify-between items-center\"><div><i class=\"mdi mdi-clock-outline text-gray-400 mr-1\"></i>\r\n                                <span class=\"text-sm text-gray-500\">Listed 1 week ago</span></div>\r\n                            <button class=\"text-blue-600 hover:text-blue-800 font-medium\">\r\n                                View Details <i class=\"mdi mdi-chevron-right\"></i></button></div></div></div>\r\n\r\n                \r\n                <div class=\"bg-white rounded-lg shadow-md overflow-hidden property-card\"><div class=\"relative\"><img src=\"https://images.unsplash.com/photo-1493809842364-78817add7ffb?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60\" alt=\"Apartment\" class=\"w-full h-48 object-cover\">\r\n                        <div class=\"absolute bottom-0 left-0 bg-white text-gray-800 px-2 py-1 m-2 rounded text-sm font-medium\">\r\n                            New Listing\r\n                        </div></div>\r\n                    <div class=\"p-4\"><div class=\"flex justify-between items-start mb-2\"><h3 class=\"text-xl font-semibold text-gray-800\">Unit 1501</h3>\r\n                            <div class=\"text-xl font-bold text-blue-600\">$4,100/mo</div></div>\r\n                        <p class=\"text-gray-600 mb-4\">3 Beds • 2 Baths • 1,200 sqft</p>\r\n                        <div class=\"flex flex-wrap gap-2 mb-4\"><span class=\"badge bg-blue-100 text-blue-800\">Doorman</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Parking</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">View</span></div>\r\n                        <div class=\"flex justify-between items-center\"><div><i class=\"mdi mdi-clock-outline text-gray-400 mr-1\"></i>\r\n                                <span class=\"text-sm text-gray-500\">Listed today</span></div>\r\n                            <button class=\"text-blue-600 hover:text-blue-800 font-medium\">\r\n                                View Details <i class=\"mdi mdi-chevron-right\"></i></button></div></div></div></div>\r\n\r\n            <div class=\"mt-6 text-center\"><button class=\"px-6 py-2 border border-blue-600 text-blue-600 rounded-md hover:bg-blue-50 font-medium\">\r\n                    View All 5 Units in This Building\r\n                </button></div></div>\r\n\r\n        \r\n        ";

        /// <summary>
        /// Second building block, with the same structure as the first: a heading row, then three
        /// unit cards in the same responsive grid; unlike the first block, it has no view-all
        /// button.
        /// </summary>
        private const string HudsonMarkup = "<div class=\"mb-12\"><div class=\"flex items-center mb-6\"><div class=\"flex-shrink-0 mr-4\"><i class=\"mdi mdi-office-building-outline text-4xl text-blue-600\"></i></div>\r\n                <div><h2 class=\"text-2xl font-bold text-gray-800\">The Hudson</h2>\r\n                    <div class=\"flex items-center text-gray-600\"><i class=\"mdi mdi-map-marker-outline mr-1\"></i>\r\n                        <span>Westside, Arts District</span>\r\n                        <span class=\"mx-2\">•</span>\r\n                        <i class=\"mdi mdi-star text-yellow-400 mr-1\"></i>\r\n                        <span>4.6 (89 reviews)</span></div></div></div>\r\n\r\n            \r\n            <div class=\"grid grid-cols-1 md:grid-cols-2 lg:grid-cols-3 gap-6\"><div class=\"bg-white rounded-lg shadow-md overflow-hidden property-card\"><div class=\"relative\"><img src=\"https://images.unsplash.com/photo-1554469384-e58fac16e23a?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60\" alt=\"Apartment\" class=\"w-full h-48 object-cover\">\r\n                        <div class=\"absolute top-0 left-0 bg-white text-gray-800 px-2 py-1 m-2 rounded text-sm font-medium\">\r\n                            Virtual Tour\r\n                        </div></div>\r\n                    <div class=\"p-4\"><div class=\"flex justify-between items-start mb-2\"><h3 class=\"text-xl font-semibold text-gray-800\">Unit 304B</h3>\r\n                            <div class=\"text-xl font-bold text-blue-600\">$2,700/mo</div></div>\r\n                        <p class=\"text-gray-600 mb-4\">Studio • 1 Bath • 500 sqft</p>\r\n                        <div class=\"flex flex-wrap gap-2 mb-4\"><span class=\"badge bg-blue-100 text-blue-800\">Roof Deck</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Bike Storage</span></div>\r\n                        <div class=\"flex justify-between items-center\"><div><i class=\"mdi mdi-clock-outline text-gray-400 mr-1\"></i>\r\n                                <span class=\"text-sm text-gray-500\">Listed 3 days ago</span></div>\r\n                            <button class=\"text-blue-600 hover:text-blue-800 font-medium\">\r\n                                View Details <i class=\"mdi mdi-chevron-right\"></i></button></div></div></div>\r\n\r\n                \r\n                <div class=\"bg-white rounded-lg shadow-md overflow-hidden property-card\"><div class=\"relative\"><img src=\"https://images.unsplash.com/photo-1499892477393-f675706cbe6e?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60\" alt=\"Apartment\" class=\"w-full h-48 object-cover\">\r\n                        <div class=\"absolute top-0 right-0 bg-green-500 text-white px-2 py-1 m-2 rounded text-sm font-medium\">\r\n                            Eco-Friendly\r\n                        </div></div>\r\n                    <div class=\"p-4\"><div class=\"flex justify-between items-start mb-2\"><h3 class=\"text-xl font-semibold text-gray-800\">Unit 602</h3>\r\n                            <div class=\"text-xl font-bold text-blue-600\">$3,400/mo</div></div>\r\n                        <p class=\"text-gray-600 mb-4\">2 Beds • 2 Baths • 950 sqft</p>\r\n                        <div class=\"flex flex-wrap gap-2 mb-4\"><span class=\"badge bg-blue-100 text-blue-800\">Smart Home</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Solar</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Parking</span></div>\r\n                        <div class=\"flex justify-between items-center\"><div><i class=\"mdi mdi-clock-outline text-gray-400 mr-1\"></i>\r\n                                <span class=\"text-sm text-gray-500\">Listed 5 days ago</span></div>\r\n                            <button class=\"text-blue-600 hover:text-blue-800 font-medium\">\r\n                                View Details <i class=\"mdi mdi-chevron-right\"></i></button></div></div></div>\r\n\r\n                \r\n                <div class=\"bg-white rounded-lg shadow-md overflow-hidden property-card\"><div class=\"relative\"><img src=\"https://images.unsplash.com/photo-1522708323590-d24dbb6b0267?ixlib=rb-1.2.1&auto=format&fit=crop&w=500&q=60\" alt=\"Apartment\" class=\"w-full h-48 object-cover\">\r\n                        <div class=\"absolute bottom-0 left-0 bg-blue-600 text-white px-2 py-1 m-2 rounded text-sm font-medium\">\r\n                            Move-In Ready\r\n                        </div></div>\r\n                    <div class=\"p-4\"><div class=\"flex justify-between items-start mb-2\"><h3 class=\"text-xl font-semibold text-gray-800\">Unit 1001</h3>\r\n                            <div class=\"text-xl font-bold text-blue-600\">$3,800/mo</div></div>\r\n                        <p class=\"text-gray-600 mb-4\">2 Beds • 1.5 Baths • 1,050 sqft</p>\r\n                        <div class=\"flex flex-wrap gap-2 mb-4\"><span class=\"badge bg-blue-100 text-blue-800\">Washer/Dryer</span>\r\n                            <span class=\"badge bg-blue-100 text-blue-800\">Storage</span></div>\r\n                        <div class=\"flex justify-between items-center\"><div><i class=\"mdi mdi-clock-outline text-gray-400 mr-1\"></i>\r\n                                <span class=\"text-sm text-gray-500\">Listed 2 weeks ago</span></div>\r\n                            <button class=\"text-blue-600 hover:text-blue-800 font-medium\">\r\n                                View Details <i class=\"mdi mdi-chevron-right\"></i></button></div></div></div></div></div>\r\n\r\n        \r\n        ";

        /// <summary>
        /// Static pagination bar whose links all point to "#", so paging does not load other data;
        /// it is the last child of the main element.
        /// </summary>
        private const string PaginationMarkup = "<div class=\"flex justify-center mt-8\"><nav class=\"inline-flex rounded-md shadow\"><a href=\"#\" class=\"px-3 py-2 rounded-l-md border border-gray-300 bg-white text-gray-500 hover:bg-gray-50\"><i class=\"mdi mdi-chevron-left\"></i></a>\r\n                <a href=\"#\" class=\"px-4 py-2 border-t border-b border-gray-300 bg-white text-blue-600 font-medium\">1</a>\r\n                <a href=\"#\" class=\"px-4 py-2 border-t border-b border-gray-300 bg-white text-gray-500 hover:bg-gray-50\">2</a>\r\n                <a href=\"#\" class=\"px-4 py-2 border-t border-b border-gray-300 bg-white text-gray-500 hover:bg-gray-50\">3</a>\r\n                <a href=\"#\" class=\"px-4 py-2 border border-gray-300 bg-white text-gray-500 hover:bg-gray-50 rounded-r-md\"><i class=\"mdi mdi-chevron-right\"></i></a></nav></div>";

        /// <summary>
        /// Call-to-action section placed after main and before the footer, with a contact button
        /// that has no handler.
        /// </summary>
        private const string ContactMarkup = "<section class=\"bg-blue-50 py-12\"><div class=\"container mx-auto px-4 text-center\"><h2 class=\"text-2xl md:text-3xl font-bold text-gray-800 mb-4\">Can't Find What You're Looking For?</h2>\r\n            <p class=\"text-lg text-gray-600 mb-6 max-w-2xl mx-auto\">Let us know your requirements and we'll match you with the perfect property.</p>\r\n            <button class=\"bg-blue-600 hover:bg-blue-700 text-white px-6 py-3 rounded-md font-medium text-lg\"><i class=\"mdi mdi-email-outline mr-2\"></i> Contact Our Agents\r\n            </button></div></section>\r\n\r\n    \r\n    ";

        private const string FooterMarkup = "<footer class=\"bg-gray-800 text-white py-12\"><div class=\"container mx-auto px-4\"><div class=\"grid grid-cols-1 md:grid-cols-4 gap-8\"><div><h3 class=\"text-xl font-bold mb-4\">Prime Real Estate</h3>\r\n                    <p class=\"text-gray-400\">Finding you the perfect home in the city's finest buildings since 2010.</p>\r\n                    <div class=\"flex space-x-4 mt-4\"><a href=\"#\" class=\"text-gray-400 hover:text-white\"><i class=\"mdi mdi-facebook text-xl\"></i></a>\r\n                        <a href=\"#\" class=\"text-gray-400 hover:text-white\"><i class=\"mdi mdi-twitter text-xl\"></i></a>\r\n                        <a href=\"#\" class=\"text-gray-400 hover:text-white\"><i class=\"mdi mdi-instagram text-xl\"></i></a>\r\n                        <a href=\"#\" class=\"text-gray-400 hover:text-white\"><i class=\"mdi mdi-linkedin text-xl\"></i></a></div></div>\r\n                <div><h4 class=\"text-lg font-semibold mb-4\">Explore</h4>\r\n                    <ul class=\"space-y-2\"><li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Properties</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Neighborhoods</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Agents</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Featured Buildings</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Recently Listed</a></li></ul></div>\r\n                <div><h4 class=\"text-lg font-semibold mb-4\">Company</h4>\r\n                    <ul class=\"space-y-2\"><li><a href=\"#\" class=\"text-gray-400 hover:text-white\">About Us</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Careers</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">News</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Contact</a></li>\r\n                        <li><a href=\"#\" class=\"text-gray-400 hover:text-white\">Investors</a></li></ul></div>\r\n                <div><h4 class=\"text-lg font-semibold mb-4\">Contact</h4>\r\n                    <address class=\"not-italic text-gray-400 space-y-2\"><p><i class=\"mdi mdi-map-marker-outline mr-2\"></i> 123 Real Estate Ave, Suite 400</p>\r\n                        <p><i class=\"mdi mdi-phone-outline mr-2\"></i> (555) 123-4567</p>\r\n                        <p><i class=\"mdi mdi-email-outline mr-2\"></i> info@listings.example</p>\r\n                        <p><i class=\"mdi mdi-clock-outline mr-2\"></i> Mon-Fri: 9AM-6PM</p></address></div></div>\r\n            <div class=\"border-t border-gray-700 mt-8 pt-8 text-center text-gray-400 text-sm\"><p>© 2023 Prime Real Estate. All rights reserved. Privacy Policy | Terms of Service</p></div></div></footer>\r\n\r\n    \r\n    <script src=\"https://cdn3.devexpress.com/jslib/21.2.5/js/dx.all.js\"></script>\r\n    ";

        /// <summary>
        /// Inline script that waits for DOMContentLoaded and then attaches a click listener to
        /// every element with the property-card class, which shows an alert; that matches the six
        /// cards in the two building blocks.
        /// </summary>
        private const string ScriptMarkup = "<script>\r\n        // This would be implemented in a Razor page context with proper C# code\r\n        // For demonstration, here's some mock JavaScript functionality\r\n        document.addEventListener('DOMContentLoaded', function() {\r\n            // Add any client-side interactions here\r\n\r\n            // Example: Toggle mobile menu (not implemented fully in this demo)\r\n            document.querySelectorAll('.property-card').forEach(card => {\r\n                card.addEventListener('click', function() {\r\n                    // In a real app, this would navigate to the property details page\r\n                    alert('This would navigate to property details in a real application');\r\n                });\r\n            });\r\n        });\r\n    </script>";

        /// <summary>
        /// Builds the whole document in output order; each helper must close every element it
        /// opens, otherwise the two CloseElement calls at the end would close the wrong elements.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The doctype is written as markup because it is not an element the builder can open.
            builder.AddMarkupContent(0, "<!DOCTYPE html>\r\n");
            // The html element stays open until the last CloseElement, so everything added after
            // this line becomes its content.
            builder.OpenElement(1, "html");
            builder.AddAttribute(2, "lang", "en");
            // The head is one raw markup frame inside html, placed before the body element is
            // opened.
            builder.AddMarkupContent(3, HeadMarkup);
            // The body element remains open across both helper calls and all the trailing markup,
            // and it is closed by the first of the two final CloseElement calls.
            builder.OpenElement(4, "body");
            builder.AddAttribute(5, "class", "font-roboto bg-gray-50");
            // Sequence 6 is the last number this method uses before the search section, which
            // takes numbers 7 through 49.
            builder.AddMarkupContent(6, HeaderMarkup);
            // RenderSearchSection uses sequence numbers 7 to 49, so the next number here is 50.
            RenderSearchSection(builder);
            // Whitespace between the search section and main, which reproduces the original
            // indentation.
            builder.AddMarkupContent(50, "\r\n\r\n    \r\n    ");
            // RenderListings uses sequence numbers 51 to 79, so the markup after it continues at
            // 80.
            RenderListings(builder);
            builder.AddMarkupContent(80, "\r\n\r\n    \r\n    ");
            // Contact, footer and script markup are added in this order as the last children of
            // body, using sequence numbers 81 to 83.
            builder.AddMarkupContent(81, ContactMarkup);
            builder.AddMarkupContent(82, FooterMarkup);
            builder.AddMarkupContent(83, ScriptMarkup);
            // The first close ends body and the second ends html, matching the two OpenElement
            // calls above.
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the blue hero section with its four nested elements: the title and subtitle, then
        /// a white bar holding two dropdowns and the search button. It owns sequence numbers 7 to
        /// 49 and closes every element it opens before returning.
        /// </summary>
        private static void RenderSearchSection(RenderTreeBuilder builder)
        {
            // Both dropdowns in this section share these classes, which stack them on small
            // screens and set them in a row from the md breakpoint up.
            const string fieldClass = "flex-1 mb-2 md:mb-0 md:mr-2";
            const string selectClass = "w-full p-3 rounded border border-gray-300 text-gray-800";

            // The section, its container, the centered column and the search bar are opened in
            // that order, and all four are closed together at the end.
            builder.OpenElement(7, "section");
            builder.AddAttribute(8, "class", "bg-blue-600 text-white py-12 md:py-16");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "container mx-auto px-4");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "max-w-2xl mx-auto text-center");
            // The title and subtitle go inside the centered column, before the search bar div.
            builder.AddMarkupContent(13, HeroTitleMarkup);
            builder.AddMarkupContent(14, HeroSubtitleMarkup);
            // The search bar stacks vertically on small screens and turns into a row at the md
            // breakpoint.
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "bg-white rounded-lg shadow-lg p-2 flex flex-col md:flex-row");
            // RenderSelect writes numbers 17 through 23 (from sequence to sequence+6), so the
            // following whitespace uses 32, which leaves the gap unused.
            RenderSelect(builder, 17, fieldClass, selectClass, "Select Location", "Downtown", "Midtown", "Riverside");
            builder.AddMarkupContent(32, "\r\n                    ");
            // This call takes numbers 33 through 39; the whitespace and search button continue at
            // 48 and 49, the top of this method's range.
            RenderSelect(builder, 33, fieldClass, selectClass, "Property Type", "Apartment", "Condo", "Loft");
            builder.AddMarkupContent(48, "\r\n                    ");
            builder.AddMarkupContent(49, SearchButtonMarkup);
            // The four closes end, in order, the search bar, the centered column, the container
            // and the section.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the main element: a toolbar with the listing summary, a sort dropdown and a
        /// filters button, followed by the two building blocks and the pagination bar. It owns
        /// sequence numbers 51 to 79 and leaves main closed on return.
        /// </summary>
        private static void RenderListings(RenderTreeBuilder builder)
        {
            // Main is opened first and closed last, so the toolbar, both building blocks and the
            // pagination bar all become its children.
            builder.OpenElement(51, "main");
            builder.AddAttribute(52, "class", "container mx-auto px-4 py-8 md:py-12");
            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "bg-white rounded-lg shadow-sm p-4 mb-8");
            // The inner flex row stacks the summary above the controls on small screens and places
            // them side by side from the md breakpoint.
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "flex flex-col md:flex-row md:items-center md:justify-between");
            // The summary markup is added before the controls div, so it shows on the left in the
            // wide layout.
            builder.AddMarkupContent(57, ListingSummaryMarkup);
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "flex space-x-2");
            // Passing null as the wrapper class leaves the wrapper div without a class attribute.
            // The call uses numbers 60 to 66, and the first option is the one shown by default.
            RenderSelect(builder, 60, null, "p-2 border rounded text-gray-700",
                "Sort by: Newest", "Price: Low to High", "Price: High to Low", "Square Feet");
            // Whitespace then the filters button, at 74 and 75, complete the right-hand controls
            // group.
            builder.AddMarkupContent(74, "\r\n                    ");
            builder.AddMarkupContent(75, FiltersButtonMarkup);
            // These three closes end the controls group, the flex row and the toolbar card, in
            // that order, which leaves main as the open element.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            // Whitespace at 76 separates the toolbar from the first building block.
            builder.AddMarkupContent(76, "\r\n\r\n        \r\n        ");
            // The building blocks and pagination bar are added as raw markup, so their contents
            // are not compared element by element when the component re-renders.
            builder.AddMarkupContent(77, ParkAvenueMarkup);
            builder.AddMarkupContent(78, HudsonMarkup);
            builder.AddMarkupContent(79, PaginationMarkup);
            // Closes main; the caller continues with markup that follows main inside body.
            builder.CloseElement();
        }

        /// <summary>
        /// Writes a div holding a select with one option per string in options. It uses the numbers
        /// sequence through sequence+6, so every caller must reserve at least seven numbers.
        /// Options are added with AddContent, which treats them as text and encodes them rather
        /// than parsing them as HTML. With an empty options array, the result is an empty select.
        /// </summary>
        private static void RenderSelect(RenderTreeBuilder builder, int sequence, string wrapperClass, string selectClass, params string[] options)
        {
            // The wrapper div is always opened, so a null wrapperClass only drops the attribute
            // and keeps the same element nesting.
            builder.OpenElement(sequence, "div");
            // When wrapperClass is null, sequence+1 is skipped; skipped sequence numbers are
            // allowed as long as the numbers keep their order.
            if (wrapperClass != null)
            {
                builder.AddAttribute(sequence + 1, "class", wrapperClass);
            }
            // The class is always added, even when selectClass is null.
            builder.OpenElement(sequence + 2, "select");
            builder.AddAttribute(sequence + 3, "class", selectClass);
            // Every iteration reuses the same sequence numbers, because they identify code
            // positions rather than items; the diff therefore matches options by their order.
            for (int i = 0; i < options.Length; i++)
            {
                // The separator is skipped for the first option; for example, four sort options
                // produce separators before the second, third and fourth options only.
                if (i > 0)
                {
                    builder.AddMarkupContent(sequence + 4, OptionSeparator);
                }
                // The option element has no value attribute, so the browser uses its text as the
                // value.
                builder.OpenElement(sequence + 5, "option");
                builder.AddContent(sequence + 6, options[i]);
                builder.CloseElement();
            }
            // The first close ends the select and the second ends the wrapper div, which returns
            // the builder to the caller's open element.
            builder.CloseElement();
            builder.CloseElement();
        }
    }

}
