// Placeholder for the project's hidden-string holders, not the hidden text: each id or member gives an
// opaque value that is stable per id and differs between ids. `af` and `str` are one table under two names.
public static class str
{
    /// <summary>
    /// Turns an id into its decimal text with the invariant culture, so the result never depends on
    /// the machine's locale settings.
    /// </summary>
    public static string ge(int id)
    {
        // Negative ids keep their leading minus sign, so -111144654 and 111144654 give different
        // strings; equal ids always give equal strings, which lets callers use the result as a
        // dictionary key.
        return id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// Forwards every call to str.ge, so af.ge(n) and str.ge(n) return equal strings for any n, and
/// either class can build a key that the other reads.
/// </summary>
public static class af
{
    public static string ge(int id)
    {
        return str.ge(id);
    }
}

namespace District
{
    /// <summary>
    /// Static readonly string fields, each set by nameof to its own identifier, so nh10 holds the
    /// text nh10.
    /// </summary>
    public static class A
    {
        /// <summary>
        /// These are readonly fields, not const, so their values are read at run time and cannot
        /// serve as case labels or attribute arguments.
        /// </summary>
        public static readonly string nh10 = nameof(nh10);
        public static readonly string nh28 = nameof(nh28);
        public static readonly string nh30 = nameof(nh30);
        public static readonly string nh35 = nameof(nh35);
        public static readonly string nh38 = nameof(nh38);
        public static readonly string nh40 = nameof(nh40);
        public static readonly string nh48 = nameof(nh48);
        public static readonly string nh51 = nameof(nh51);
        public static readonly string nh74 = nameof(nh74);
        public static readonly string nh77 = nameof(nh77);
        public static readonly string nh80 = nameof(nh80);
        public static readonly string nh82 = nameof(nh82);
        public static readonly string nh85 = nameof(nh85);
        public static readonly string nh86 = nameof(nh86);
        /// <summary>
        /// The numbers in the names skip values and grow from two digits to three here; each
        /// field's text still equals its own name exactly, so nh112 holds nh112.
        /// </summary>
        public static readonly string nh112 = nameof(nh112);
        public static readonly string nh115 = nameof(nh115);
        public static readonly string nh118 = nameof(nh118);
        public static readonly string nh145 = nameof(nh145);
        public static readonly string nh147 = nameof(nh147);
        public static readonly string nh166 = nameof(nh166);
        public static readonly string nh175 = nameof(nh175);
        public static readonly string nh185 = nameof(nh185);
        public static readonly string nh187 = nameof(nh187);
        public static readonly string nh189 = nameof(nh189);
        public static readonly string nh191 = nameof(nh191);
        public static readonly string nh193 = nameof(nh193);
        public static readonly string nh195 = nameof(nh195);
        public static readonly string nh197 = nameof(nh197);
        public static readonly string nh199 = nameof(nh199);
        public static readonly string nh201 = nameof(nh201);
        public static readonly string nh203 = nameof(nh203);
        public static readonly string nh205 = nameof(nh205);
        public static readonly string nh215 = nameof(nh215);
        public static readonly string nh217 = nameof(nh217);
        public static readonly string nh219 = nameof(nh219);
        public static readonly string nh232 = nameof(nh232);
        public static readonly string nh234 = nameof(nh234);
        public static readonly string nh236 = nameof(nh236);
        public static readonly string nh245 = nameof(nh245);
        public static readonly string nh247 = nameof(nh247);
        public static readonly string nh249 = nameof(nh249);
        public static readonly string nh251 = nameof(nh251);
        public static readonly string nh253 = nameof(nh253);
        public static readonly string nh255 = nameof(nh255);
        public static readonly string nh257 = nameof(nh257);
        public static readonly string nh260 = nameof(nh260);
        public static readonly string nh262 = nameof(nh262);
        public static readonly string nh294 = nameof(nh294);
        public static readonly string nh296 = nameof(nh296);
        public static readonly string nh308 = nameof(nh308);
        public static readonly string nh310 = nameof(nh310);
        public static readonly string nh318 = nameof(nh318);
        public static readonly string nh320 = nameof(nh320);
        public static readonly string nh329 = nameof(nh329);
        public static readonly string nh331 = nameof(nh331);
        public static readonly string nh336 = nameof(nh336);
        public static readonly string nh338 = nameof(nh338);
        public static readonly string nh340 = nameof(nh340);
        public static readonly string nh349 = nameof(nh349);
        public static readonly string nh351 = nameof(nh351);
        public static readonly string nh354 = nameof(nh354);
        public static readonly string nh356 = nameof(nh356);
        public static readonly string nh358 = nameof(nh358);
        public static readonly string nh360 = nameof(nh360);
        public static readonly string nh362 = nameof(nh362);
        public static readonly string nh364 = nameof(nh364);
        public static readonly string nh373 = nameof(nh373);
        public static readonly string nh375 = nameof(nh375);
        public static readonly string nh384 = nameof(nh384);
        public static readonly string nh386 = nameof(nh386);
        public static readonly string nh395 = nameof(nh395);
        public static readonly string nh399 = nameof(nh399);
        public static readonly string nh403 = nameof(nh403);
        public static readonly string nh407 = nameof(nh407);
        public static readonly string nh411 = nameof(nh411);
        public static readonly string nh414 = nameof(nh414);
        /// <summary>
        /// nh420, nh421 and nh422 are separate fields with distinct texts; because every name here
        /// is unique, no two fields share a value.
        /// </summary>
        public static readonly string nh420 = nameof(nh420);
        public static readonly string nh421 = nameof(nh421);
        public static readonly string nh422 = nameof(nh422);
        public static readonly string nh424 = nameof(nh424);
        public static readonly string nh426 = nameof(nh426);
        public static readonly string nh428 = nameof(nh428);
        public static readonly string nh431 = nameof(nh431);
        public static readonly string nh433 = nameof(nh433);
        public static readonly string nh435 = nameof(nh435);
        public static readonly string nh436 = nameof(nh436);
        public static readonly string nh452 = nameof(nh452);
        public static readonly string nh455 = nameof(nh455);
        public static readonly string nh457 = nameof(nh457);
        public static readonly string nh459 = nameof(nh459);
        /// <summary>
        /// Renaming a field changes its value too, since nameof follows the identifier, and code
        /// that stored or compared the old text would no longer match.
        /// </summary>
        public static readonly string nh461 = nameof(nh461);
    }
}
