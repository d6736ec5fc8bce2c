/*
 * Maps a country code to links for a web shop, a user guide, a getting-started video and a support
 * page, and supplies a fixed list of customer-center phone numbers. Most link methods upper-case
 * the code and look it up in their own switch. The tables don't list the same countries, so one
 * code can hit one table and miss another. Only WebshopURL can return an empty string; the other
 * link methods fall back to one of two defaults picked by isLANNEREL. The phone list is built once
 * and then cached in a static field, and each entry parses its number text into display pairs.
 */
using System.Collections.Generic;

namespace TelsaRio.Common.Common
{
    /// <summary>
    /// All members are static; the only state is the cached customer-center list, which stays for
    /// the rest of the process once built.
    /// </summary>
    public static class MainmenuHelper
    {
        /// <summary>
        /// Returns the web shop link for a country, or an empty string when the code is null, empty
        /// or not listed, so callers must treat empty as "no shop". The isLANNEREL flag is not read
        /// here: every country gets the same link whatever its value.
        /// </summary>
        public static string WebshopURL(string countryCode, bool isLANNEREL)
        {
            // This guard has to come before ToUpper, which would throw on a null code.
            if (string.IsNullOrEmpty(countryCode))
            {
                return "";
            }
            // A C# switch on strings compares them ordinally and case-sensitively, so the code is
            // raised to upper case first; without this "de" would miss the "DE" case.
            countryCode = countryCode.ToUpper();
            // Example: "ca" becomes "CA", which has no case in this table, so the method returns
            // empty even though UserguideURL, GettingstartingVideoURL and FAQ_URL all list CA.
            switch (countryCode)
            {
                // Entries are independent of one another, so adding a country means adding a case
                // here and in each other table that should list it.
                case "AU": return "https://shop-au.example/";
                case "AT": return "https://shop-at.example/Staubsauger/Saugroboter/c/20158";
                case "BE": return "https://shop-be.example/fr/Aspirateurs/Aspirateur-robot/c/20158";
                // Stacked labels share one result, so CN, HK and MO all get the same link; the
                // other tables group these three codes the same way.
                case "CN":
                case "HK":
                case "MO": return "https://mall.jd.com/index-1000072741.html";
                case "HR": return "https://www.robot-hr.example";
                case "CZ": return "https://shop-cz.example/Vysava%C4%8De/Robotick%C3%A9-vysava%C4%8De/c/20158";
                case "DK": return "https://shop-dk.example/St%C3%B8vsugere/Robotst%C3%B8vsuger/c/20158";
                case "EE": return "https://www.homebrand.example/homecare/vacuum-cleaners/robotic-vacuum-cleaners/robotic-vacuum-cleaner/pi91-5sgm/";
                case "FI": return "https://shop-fi.example/P%C3%B6lynimurit/Robotti-imuri/c/20158";
                case "FR": return "https://shop-fr.example/Aspirateurs/Aspirateur-robot/c/20158";
                case "DE": return "https://shop-de.example/Staubsauger/Saugroboter/c/20158";
                case "GB": return "http://www.appliancebrand.example/shop/";
                case "HU": return "https://shop-hu.example/Porsz%C3%ADv%C3%B3k/Robotporsz%C3%ADv%C3%B3/c/20158";
                case "JP": return "http://shop-jp.example/fs/ergo/c/purei9";
                case "KR": return "http://www.shop-kr.example/shop/shopbrand.html?xcode=001&mcode=003&type=X";
                case "LV": return "https://www.homebrand.example/homecare/vacuum-cleaners/robotic-vacuum-cleaners/robotic-vacuum-cleaner/pi91-5sgm/";
                case "LT": return "https://www.homebrand.example/homecare/vacuum-cleaners/robotic-vacuum-cleaners/robotic-vacuum-cleaner/pi91-5sgm/";
                case "LU": return "https://shop-be.example/fr/Aspirateurs/Aspirateur-robot/c/20158";
                case "NL": return "https://shop-nl.example/nl/Stofzuigers/Robotstofzuigers/c/20158";
                case "NO": return "https://shop-no.example/St%C3%B8vsugere/Robotst%C3%B8vsuger/c/20158";
                case "NZ": return "https://www.parts-nz.example/select-model/?___store=default";
                case "PL": return "https://shop-pl.example/Odkurzacze/Odkurzacze-automatyczne/c/20158";
                case "PT": return "https://shop-pt.example/Aspiradores/Aspiradores-Robot/c/20158";
                case "RO": return "https://www.homebrand.example/homecare/vacuum-cleaners/robotic-vacuum-cleaners/robotic-vacuum-cleaner/pi91-5sgm/";
                case "SK": return "https://shop-sk.example/Vys%C3%A1va%C4%8De/Robotick%C3%A9-vysava%C4%8De/c/20158";
                case "SI": return "https://www.robot-si.example";
                case "ES": return "https://shop-es.example/Aspiradoras/Aspiradoras-robot-/c/20158";
                case "SE": return "https://shop-se.example/Dammsugare/Robotdammsugare/c/20158";
                case "CH": return "https://shop-ch.example/de/Staubsauger/Saugroboter/c/20158";
                case "MY": return "http://www.lazada.com.my/sytavio-official-store/?spm=a2o4k.brand-818.0.0.cgL3KL";
                case "US": return "https://www.robot-us.example";
                case "RU": return "https://www.homebrand-ru.example/vacuums-home-comfort/vacuum-cleaners/accessories/";
            }
            // Besides unknown codes, this also covers IT, TH, TW, VN, SG, ID and PH, which
            // UserguideURL does list.
            return "";
        }

        /// <summary>
        /// Unlike WebshopURL, this never returns an empty string: a null or unlisted code falls
        /// through to a default manual picked by isLANNEREL.
        /// </summary>
        public static string UserguideURL(string countryCode, bool isLANNEREL)
        {
            // Null is mapped to empty rather than returned early, only so that ToUpper below
            // doesn't throw.
            if (countryCode == null)
            {
                countryCode = "";
            }
            // This is the same ordinal, case-sensitive switch as in WebshopURL, so this
            // upper-casing is what lets "gb" match "GB".
            countryCode = countryCode.ToUpper();
            // Logged on every call before the lookup, so listed and unlisted codes both leave a
            // line showing the normalized code and the flag.
            ConsoleEx.WriteLine($"UserguideURL url c: {countryCode} lannerel: {isLANNEREL}");
            // Example: "br" with isLANNEREL false becomes "BR", matches no case and returns the
            // first default below; with true it returns the second.
            switch (countryCode)
            {
                case "AU": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "AT": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "BE": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "CA": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "CN":
                case "HK":
                case "MO": return "http://www.homebrand-cn.example/LocalFiles/asiapacific_region/CN/online-IFU/APAC_PI91-5SSM_UserManual.pdf";
                case "HR": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "CZ": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "DK": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "EE": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "FI": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "FR": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "DE": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "GB": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "HU": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "IT": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "JP": return "http://www.manuals-jp.example/DocumentDownLoad.aspx?DocURL=2018%5CJP_%5CPi9_18-01_IFU_V1umJA.pdf";
                case "KR": return "http://consumer-kr.example/data/KO_PUREi9_ON.pdf";
                case "LV": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "LT": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "LU": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "NL": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "NO": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "NZ": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "PL": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "PT": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "RO": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "SK": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "SI": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
                case "ES": return "https://www.appliancebrand-uk.example/siteassets/common-assets/05.-wellbeing/discover/vacuum-cleaners/imap-17-2-robot-vac/pdf/rx9_bratazo_low-res.pdf";
                case "SE": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "CH": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "TH": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "TW": return "http://www.homebrand-tw.example/LocalFiles/AsiaPacific_Region/TW/online-IFU/APAC_PI91-5SSM_UserManual.pdf";
                case "US": return "http://www.homebrand-uk.example/siteassets/common-assets/05.-wellbeing-hub/discover/17.2-robot-vacuum-cleaner/pdf/purei9-emea.pdf";
                case "VN": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "MY": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "SG": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "ID": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "PH": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9-APAC-ON.pdf";
                case "RU": return "https://www.homebrand-uk.example/siteassets/common-assets/07.-support/download-brochures/PUREi9_EMEA-EAST-ON.pdf";
            }
            // Only unlisted countries reach this point, so isLANNEREL affects nothing for the
            // countries above.
            if (!isLANNEREL)
            {
                // Reached for unlisted codes, null or empty input included, when the flag is
                // false; true falls through to the next return.
                return "http://www.homebrand-uk.example/siteassets/common-assets/07.-Support/Download-brochures/GB_PUREi9-ON.pdf";
            }
            return "http://www.appliancebrand-uk.example/siteassets/common-assets/07.-Support/Download-brochures/GB_RX9-ON.pdf";
        }

        /// <summary>
        /// The country code is upper-cased and logged but never used to choose the link; the result
        /// depends only on isLANNEREL.
        /// </summary>
        public static string UserguideURL2(string countryCode, bool isLANNEREL)
        {
            if (countryCode == null)
            {
                countryCode = "";
            }
            countryCode = countryCode.ToUpper();
            // The message starts with the same text as UserguideURL's, so the log output alone
            // doesn't show which of the two ran.
            ConsoleEx.WriteLine($"UserguideURL url c: {countryCode} lannerel: {isLANNEREL}");
            // Example: "de", "br" or null with isLANNEREL true all return the first link; with
            // false they all return the second.
            if (isLANNEREL)
            {
                return "https://www.medialibrary.example/ehppdb-pictures/A/A/HIGHRES/GMAARV19UME00001.pdf";
            }
            return "https://services.medialibrary.example/library-id/view/LOWRES/AMEERV19USE00001.pdf";
        }

        /// <summary>
        /// Same pattern as UserguideURL: listed countries get a fixed video, any other or null code
        /// gets a default chosen by isLANNEREL. This is never empty.
        /// </summary>
        public static string GettingstartingVideoURL(string countryCode, bool isLANNEREL)
        {
            if (countryCode == null)
            {
                countryCode = "";
            }
            // Upper-casing lets lower-case input such as "jp" hit the "JP" case of this ordinal
            // switch.
            countryCode = countryCode.ToUpper();
            // The flag is logged here even for listed codes, where it has no effect on the result.
            ConsoleEx.WriteLine($"GettingstartingVideoURL url c: {countryCode} lannerel: {isLANNEREL}");
            // Example: "it" becomes "IT", which this table doesn't list, so Italy takes the
            // isLANNEREL default below even though UserguideURL and FAQ_URL both have an IT entry.
            switch (countryCode)
            {
                case "AU": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "AT": return "https://youtu.be/xjeM3vG5JXs";
                case "BE": return "https://www.youtube.com/watch?v=cL1vTxsggGo";
                case "CA": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "CN":
                case "HK":
                case "MO": return "http://v.qq.com/x/page/c0542uq2wzy.html";
                case "HR": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "CZ": return "https://youtu.be/EaOdo3zbNyk";
                case "DK": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "EE": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "FI": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "FR": return "https://youtu.be/F5d_B3nkufM";
                case "DE": return "https://youtu.be/xjeM3vG5JXs";
                case "GB": return "https://www.youtube.com/watch?v=cL1vTxsggGo";
                case "HU": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "JP": return "https://youtu.be/JAkU0puy_pE";
                case "KR": return "https://youtu.be/37Cod50nMZg";
                case "LV": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "LT": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "LU": return "https://www.youtube.com/watch?v=cL1vTxsggGo";
                case "NL": return "https://www.youtube.com/watch?v=cL1vTxsggGo";
                case "NO": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "NZ": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "PL": return "https://www.youtube.com/watch?v=seb8ht7c5h4&feature=youtu.be";
                case "PT": return "https://youtu.be/UnUHArW7HKw";
                case "RO": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "SK": return "https://youtu.be/lG5yZA63v_8";
                case "SI": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "ES": return "https://youtu.be/_HmU_9wKyLA";
                case "SE": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "CH": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "TH": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "TW": return "https://youtu.be/5QcmI0l9ewg";
                case "US": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "VN": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "MY": return "https://www.youtube.com/user/SytavioMY";
                case "SG": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "ID": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "PH": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
                case "RU": return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
            }
            // For codes that missed the switch, false returns the same video as AU, US and many
            // other listed countries, and true returns the one given for BE, GB, LU and NL.
            if (!isLANNEREL)
            {
                return "https://www.youtube.com/watch?v=mWtm5JMA_A8";
            }
            return "https://www.youtube.com/watch?v=cL1vTxsggGo";
        }

        /// <summary>
        /// Returns a support or FAQ page per country. Unlisted or null codes fall back to a brand
        /// home page chosen by isLANNEREL, so the result is never empty.
        /// </summary>
        public static string FAQ_URL(string countryCode, bool isLANNEREL)
        {
            // As in the other lookups, null becomes empty so ToUpper can run, and empty then
            // matches no case.
            if (countryCode == null)
            {
                countryCode = "";
            }
            countryCode = countryCode.ToUpper();
            ConsoleEx.WriteLine($"FAQ_URL url c: {countryCode} lannerel: {isLANNEREL}");
            // Example: "hk" becomes "HK" and takes the shared CN/HK/MO entry; "br" becomes "BR",
            // matches nothing, and leaves the switch for the flag-based home page below.
            switch (countryCode)
            {
                case "AU": return "https://www.homebrand-au.example/globalassets/pure-i9/pi91-5sgm-faqs.pdf";
                case "AT": return "https://www.support.appliancebrand.example";
                case "BE": return "https://www.support.homebrand.example/";
                case "CA": return "https://www.support.homebrand.example/en-uk/Floor_Care/Robotic_Vacuum";
                case "CN":
                case "HK":
                case "MO": return "http://www.homebrand-cn.example/";
                case "HR": return "https://www.support.homebrand.example/";
                case "CZ": return "https://www.support.homebrand.example/";
                case "DK": return "https://www.support.homebrand.example/";
                case "EE": return "https://www.support.homebrand.example/";
                case "FI": return "https://www.support.homebrand.example/";
                case "FR": return "https://www.support.homebrand.example/";
                case "DE": return "https://www.support.appliancebrand.example";
                case "GB": return "https://www.support.appliancebrand.example/";
                case "HU": return "https://www.support.homebrand.example/";
                case "IT": return "https://www.support.homebrand.example/";
                case "JP": return "https://www.homebrand-jp.example/support/faq/robotic-vc/";
                case "KR": return "http://www.consumer-kr.example/bbs/board.php?bo_table=customer_faq";
                case "LV": return "https://www.support.homebrand.example/";
                case "LT": return "https://www.support.homebrand.example/";
                case "LU": return "https://www.support.appliancebrand.example";
                case "NL": return "https://www.support.appliancebrand.example";
                case "NO": return "https://www.support.homebrand.example/";
                case "NZ": return "https://www.vacuums-nz.example/globalassets/pure-i9/pi91-5sgm-faqs.pdf";
                case "PL": return "https://www.support.homebrand.example/";
                case "PT": return "https://www.support.appliancebrand.example";
                case "RO": return "https://www.support.homebrand.example/";
                case "SK": return "https://www.support.homebrand.example/";
                case "SI": return "https://www.support.homebrand.example/";
                case "ES": return "https://www.support.appliancebrand.example";
                case "SE": return "https://www.support.homebrand.example/";
                case "CH": return "https://www.support.homebrand.example/";
                case "TH": return "https://www.support.homebrand.example/en-uk/Floor_Care/Robotic_Vacuum";
                case "TW": return "http://www.homebrand-tw.example/Support/Online-FAQ/";
                case "US": return "https://www.support.homebrand.example/en-uk/Floor_Care/Robotic_Vacuum";
                case "VN": return "https://www.support.homebrand.example/en-uk/Floor_Care/Robotic_Vacuum";
                case "MY": return "http://www.homebrand-my.example/support/Customer-Care/";
                case "SG": return "https://www.support.homebrand.example/en-uk/Floor_Care/Robotic_Vacuum";
                case "ID": return "http://www.homebrand-id.example/Support-landing-page/Kantor-Cabang/";
                case "PH": return "http://www.homebrand-ph.example/support/customer-care/";
                case "RU": return "https://www.support.homebrand.example/";
            }
            // Neither default is the same string as any country entry above, so the result by
            // itself shows whether the code was listed.
            if (!isLANNEREL)
            {
                return "https://www.homebrand.example";
            }
            return "http://www.appliancebrand.example";
        }

        /// <summary>
        /// Null until GetCustomerCenter first runs; from then on it holds the single list that
        /// every call returns.
        /// </summary>
        private static List<CustomerCenter> _customerCenters = null;
        /// <summary>
        /// Builds the list on the first call and returns the same instance on every later one, so a
        /// caller that adds, removes or edits entries changes what all later callers see. Rows are
        /// grouped by region, and each group after the first opens with a row whose code and number
        /// are both empty.
        /// </summary>
        public static List<CustomerCenter> GetCustomerCenter()
        {
            // Only this null check guards the build, so the RegionInfo lookups and number parsing
            // in each constructor run once, on the first call.
            if (_customerCenters != null)
            {
                // Returned as is, with no copy, so it is the very object built on the first call.
                return _customerCenters;
            }
            // Not every first argument is a two-letter code: rows such as "España", "United
            // Kingdom" and the Latin America row pass a name, which RegionInfo rejects, so their
            // Country is that name as written. Header rows pass an empty number text, which still
            // yields one pair with an empty title and number.
            return _customerCenters = new List<CustomerCenter>
            {
                new CustomerCenter("BE", "Belgium", @"+32 555 0101"),
                new CustomerCenter("CZ", "Czech Republic", @"+420 555 0102"),
                new CustomerCenter("DK", "Denmark", @"+45 555 0103"),
                new CustomerCenter("DE", "Germany", @"+49 555 0104"),
                new CustomerCenter("EE", "Estonia", @"+372 555 0105"),
                new CustomerCenter("España","Spain", @"+34 555 0106"),
                new CustomerCenter("FR", "France", @"+33 555 0107"),
                new CustomerCenter("HR", "Croatia", @"+385 555 0108"),
                new CustomerCenter("IT", "Italy", @"+39 555 0109"),
                new CustomerCenter("LV", "Latvia", @"+371 555 0110"),
                new CustomerCenter("LU", "Luxembourg", @"+352 555 0111"),
                new CustomerCenter("LT", "Lithuania", @"+370 555 0112"),
                new CustomerCenter("HU", "Hungary", @"+36 555 0113"),
                new CustomerCenter("NL", "Netherlands", @"+31 555 0114"),
                new CustomerCenter("NO", "Norway", @"+47 555 0115"),
                new CustomerCenter("PL", "Poland", @"+48 555 0116"),
                new CustomerCenter("PT", "Portugal", @"+351 555 0117"),
                new CustomerCenter("RO", "Romania", @"+40 555 0118"),
                new CustomerCenter("SI", "Slovenia", @"+386 555 0119"),
                new CustomerCenter("SK", "Slovakia", @"+421 555 0120"),
                new CustomerCenter("FI", "Finland", @"+358 555 0121"),
                new CustomerCenter("SE", "Sweden", @"+46 555 0122"),
                new CustomerCenter("CH", "Switzerland", @"+41 555 0123"),
                new CustomerCenter("United Kingdom", "United Kingdom", @"+44 555 0124"),
                new CustomerCenter("AT", "Austria", @"+43 555 0125"),
                new CustomerCenter("RU", "Russian", @"+7 555 0126"),

                new CustomerCenter("", "North America", ""),
                new CustomerCenter("CA", "Canada", @"+1 555 0127"),
                new CustomerCenter("US", "United States of America", @"+1 555 0127"),

                new CustomerCenter("", "South America", ""),
                new CustomerCenter("AR", "Argentina", @"+54 555 0128"),
                new CustomerCenter("BO", "Bolivia", @"+591 555 0129"),
                new CustomerCenter("BR", "Brazil", "+55 555 0130 [Cap. e Reg. Metropolitanas]\n+55 555 0131 [demais regiões]"),
                new CustomerCenter("CL", "Chile", "+56 555 0132 [desde teléfonos fijos]\n+56 555 0133 [desde celulares]"),
                new CustomerCenter("CO", "Colombia", @"+57 555 0134"),
                new CustomerCenter("CR", "Costa Rica", @"+506 555 0135"),
                new CustomerCenter("EC", "Ecuador", "+593 555 0136\n+593 555 0137"),
                new CustomerCenter("MX", "Mexico", "+52 555 0138 [en la Ciudad de Mexico]\n+52 555 0139 [en el interior]"),
                new CustomerCenter("PE", "Peru", @"+51 555 0140"),
                new CustomerCenter("PY", "Paraguay", @"+595 555 0141"),
                new CustomerCenter("Otros paises de America Central y Caribe", "Latin America", "+52 555 0142\n+55 555 0142"),

                new CustomerCenter("", "Asia", ""),
                new CustomerCenter("ID", "Indonesia", @"+62 555 0143"),
                new CustomerCenter("MY", "Malaysia", @"+60 555 0144"),
                new CustomerCenter("PH", "Philippines", @"+63 555 0145"),
                new CustomerCenter("VN", "Viet Nam", @"+84 555 0146"),
                new CustomerCenter("中国", "China", @"+86 555 0147"),
                new CustomerCenter("SG", "Singapore", @"+65 555 0148"),
                new CustomerCenter("台灣", "Taiwan", @"+886 555 0149"),
                new CustomerCenter("JP", "Japan", @"+81 555 0150"),
                new CustomerCenter("KR", "Korea", @"+82 555 0151"),
                new CustomerCenter("TH", "Thailand", @"+66 555 0152"),

                new CustomerCenter("", "Oceania", ""),
                new CustomerCenter("AU", "Australia", @"+61 555 0153"),
                new CustomerCenter("NZ", "New Zealand", @"+64 555 0154")
            };
        }

        /// <summary>
        /// Holds one row of the phone list; both properties are filled once by the constructor and
        /// have private setters, so they can't be reassigned from outside.
        /// </summary>
        public class CustomerCenter
        {
            /// <summary>
            /// One pair per line of the number text, in order: Title is the whole line with square
            /// brackets turned into parentheses, and Number is only the part before the bracket,
            /// trimmed.
            /// </summary>
            public List<(string Title, string Number)> Numbers { get; private set; }
            /// <summary>
            /// The region's native name when RegionInfo accepts the code, otherwise the code string
            /// itself.
            /// </summary>
            public string Country { get; private set; }

            /// <summary>
            /// numberString must not be null, since Split is called on it directly; an empty string
            /// still produces one pair whose title and number are both empty.
            /// </summary>
            public CustomerCenter(string countryCode, string fallbackName, string numberString)
            {
                // Created before the loop because the lambda below appends to it in line order.
                Numbers = new List<(string, string)>();
                // The split is on '\n' alone, so the two-line Ecuador entry gives two pairs, each
                // without a bracket note.
                new List<string>(numberString.Split('\n')).ForEach(number =>
                {
                    // t is cut down to the bare number, while the untouched line is kept for the
                    // title.
                    string t = number;
                    // Example: in "+55 555 0130 [Cap. e Reg. Metropolitanas]" the bracket is at
                    // index 13, so t becomes "+55 555 0130 " before trimming.
                    var i = t.IndexOf("[");
                    // The test is i > 0, not >= 0: a line that starts with "[" keeps its whole
                    // text as the number, and a line without a bracket (i is -1) is kept whole
                    // too.
                    if (i > 0)
                    {
                        t = t.Substring(0, i);
                    }
                    // Trim drops the space left before the bracket, giving "+55 555 0130" in the
                    // example.
                    t = t.Trim();
                    // Taken from the untouched line, not from t, so the note stays in the title:
                    // "+55 555 0130 (Cap. e Reg. Metropolitanas)".
                    string p = number.Replace("[", "(").Replace("]", ")");
                    // The tuple is positional, so p goes to Title and t to Number; swapping the
                    // two would swap the two fields for every caller.
                    Numbers.Add((p, t));
                });

                // RegionInfo throws for names it does not know; the catch takes that and any other
                // exception, so a bad code doesn't stop the row from being built.
                try
                {
                    // Accepts codes such as "DE" and returns the country's name in its own
                    // language; the exact text comes from the platform's culture data.
                    var region = new System.Globalization.RegionInfo(countryCode);
                    this.Country = region.NativeName;
                }
                catch (System.Exception e)
                {
                    // The error is logged and the code is kept as given, so Country may hold a
                    // name such as "España" instead of a region name.
                    ConsoleEx.WriteLine(e, "");
                    this.Country = countryCode;
                }
            }
        }
    }
}
