using System;
using System.Globalization;

namespace RallaLin.library {
    public static class LibString {

        /// <summary>
        /// Blank text gives 0; a comma or a dot is the decimal separator, whatever the culture.
        /// </summary>
        public static decimal ToDecimal(string value) {

            if (string.IsNullOrWhiteSpace(value)) {
                return 0;
            }

            return decimal.Parse(value.Trim().Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture);
        }
    }
}
