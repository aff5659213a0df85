/*
 * Turns a language code such as "en-US" or "zh-Hans-CN" into the display string stored for it in
 * the shared string resources, ignoring the letter case of the input. The one static method lowers
 * the code with invariant rules, then picks exactly one resource property from a flat switch of
 * lower-case labels. A code that matches no label yields null; nothing is trimmed, split or
 * retried with a shorter code. The class holds no fields, so calls need no set-up, share no state
 * and can come in any order.
 */
namespace MiraLor.Descriptors
{
    using Localization = QuareFen.Localization;

    /// <summary>
    /// Static and internal, so it cannot be instantiated and only code inside this assembly can
    /// call it. Everything it knows lives in the case labels of GetLanguageName and in the resource
    /// properties they point to.
    /// </summary>
    internal static class LanguageNameLocalizationDescriptor
    {
        #region Methods

        /// <summary>
        /// The argument must not be null: ToLowerInvariant is called on it straight away, so a null
        /// code throws NullReferenceException before any label is compared. Other unexpected input
        /// does not throw but reaches the default branch. Examples are an empty string, " en" with
        /// a leading space, and "en_US" with an underscore, which lowers to "en_us" and matches no
        /// label.
        /// </summary>
        public static string GetLanguageName(string languageCode)
        {
            switch (languageCode.ToLowerInvariant())
            {
                // A C# switch on a string compares the whole value ordinally against each label,
                // so matching is exact once the input is lowered. "af" and "af-za" are two
                // independent entries. "af-na" matches neither, because nothing cuts off the text
                // after the hyphen to try the bare code again.
                case "af":
                    // Property names follow the code: the LanguageNameLocalization_ prefix, then
                    // the lowered code with every hyphen replaced by an underscore, since a hyphen
                    // cannot appear in a C# identifier. The prefix also lets codes that are C#
                    // keywords, such as "is", "as" and "in", form legal names.
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_af;

                case "af-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_af_za;

                // Labels run in alphabetical order, with each bare code just before its hyphenated
                // forms, but the order carries no meaning. C# rejects two identical labels at
                // compile time, so no entry can hide another, and moving a case changes nothing.
                case "am":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_am;

                // Every section ends in a return, which is what lets the switch compile: C#
                // forbids falling from one case into the next, so a new entry must end the same
                // way.
                case "am-et":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_am_et;

                // Seventeen labels start with "ar": the bare code and sixteen two-part forms from
                // "ar-ae" to "ar-ye". Each names its own property, so entries that share a first
                // part can show different text. The bare "ar" property is used only when the
                // lowered input is exactly "ar".
                case "ar":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar;

                case "ar-ae":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_ae;

                case "ar-bh":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_bh;

                // The second part is never read on its own. "dz" closes both "ar-dz" here and
                // "fr-dz" further down, and the two return different properties because the whole
                // strings differ.
                case "ar-dz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_dz;

                case "ar-eg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_eg;

                case "ar-iq":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_iq;

                case "ar-jo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_jo;

                case "ar-kq":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_kq;

                case "ar-lb":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_lb;

                case "ar-ly":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_ly;

                case "ar-ma":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_ma;

                case "ar-om":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_om;

                case "ar-qa":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_qa;

                case "ar-sa":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_sa;

                case "ar-sy":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_sy;

                case "ar-tn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_tn;

                case "ar-ye":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ar_ye;

                case "as":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_as;

                case "as-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_as_in;

                case "az":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_az;

                case "az-az":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_az_az;

                case "be":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_be;

                case "be-by":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_be_by;

                // First parts of three letters, such as "ber", sit beside two-letter ones with no
                // special handling. Since the comparison takes the whole string, the leading "be"
                // that "ber" shares with the "be" entries above plays no part in choosing an
                // entry.
                case "ber":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ber;

                case "ber-ma":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ber_ma;

                case "ber-ml":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ber_ml;

                case "bg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bg;

                case "bg-bg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bg_bg;

                case "bin":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bin;

                // Seven labels end in "-ng": "bin-ng", "ff-ng", "ha-ng", "ig-ng", "kr-ng",
                // "nic-ng" and "yo-ng". Each reaches a separate property, so changing the resource
                // text for one leaves the other six as they are.
                case "bin-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bin_ng;

                case "bn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bn;

                case "bn-bd":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bn_bd;

                case "bn-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bn_in;

                case "bnt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bnt;

                case "bnt-tz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bnt_tz;

                // Three entries start with "bo": the bare code, "bo-bt" and "bo-cn". Input "bo-CN"
                // lowers to "bo-cn" and returns LanguageNameLocalization_bo_cn.
                case "bo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bo;

                case "bo-bt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bo_bt;

                case "bo-cn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bo_cn;

                case "bs":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bs;

                case "bs-ba":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_bs_ba;

                // The bare label "ca" has nothing to do with the "ca" that ends "en-ca" and
                // "fr-ca". A string hits this entry only when it is exactly "ca" after lowering.
                case "ca":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ca;

                case "ca-es":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ca_es;

                case "chr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_chr;

                // Five labels end in "-us": "chr-us", "en-us", "es-us", "haw-us" and "iu-us".
                // Supporting another code with that ending means adding a new label and a new
                // resource property, not changing one of these five.
                case "chr-us":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_chr_us;

                case "cs":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_cs;

                case "cs-cz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_cs_cz;

                case "cy":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_cy;

                case "cy-uk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_cy_uk;

                case "da":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_da;

                case "da-dk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_da_dk;

                // Six labels begin with "de": the bare code plus "de-at", "de-ch", "de-de",
                // "de-fl" and "de-lu". Tracing "DE-CH": lowering gives "de-ch", which matches here
                // and returns LanguageNameLocalization_de_ch, not the bare "de" text.
                case "de":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_de;

                case "de-at":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_de_at;

                case "de-ch":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_de_ch;

                // When both parts are spelled alike, as in "de-de", the entry is still separate
                // from the bare "de" and reads its own property, LanguageNameLocalization_de_de.
                // Editing one of those resource strings does not change the other.
                case "de-de":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_de_de;

                case "de-fl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_de_fl;

                case "de-lu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_de_lu;

                case "dv":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_dv;

                case "dv-mv":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_dv_mv;

                case "el":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_el;

                case "el-gr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_el_gr;

                // Nineteen labels begin with "en", more than any other first part except "es".
                // Example: "En-Gb" lowers to "en-gb" and returns LanguageNameLocalization_en_gb.
                // By contrast, "en-GB " with a trailing space lowers to "en-gb " and falls to the
                // default null.
                case "en":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en;

                case "en-au":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_au;

                case "en-bz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_bz;

                case "en-ca":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_ca;

                case "en-cb":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_cb;

                case "en-gb":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_gb;

                case "en-hk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_hk;

                case "en-ie":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_ie;

                case "en-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_in;

                case "en-ja":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_ja;

                case "en-my":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_my;

                case "en-nz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_nz;

                case "en-pi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_pi;

                case "en-ri":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_ri;

                case "en-sg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_sg;

                case "en-tt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_tt;

                case "en-us":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_us;

                case "en-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_za;

                case "en-zw":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_en_zw;

                // Twenty-one labels begin with "es", the largest block: the bare code and twenty
                // two-part forms from "es-ar" to "es-ve". They include "es-es", whose property is
                // LanguageNameLocalization_es_es.
                case "es":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es;

                case "es-ar":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_ar;

                case "es-bo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_bo;

                case "es-cl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_cl;

                case "es-co":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_co;

                case "es-cr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_cr;

                case "es-do":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_do;

                case "es-ec":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_ec;

                case "es-es":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_es;

                case "es-gt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_gt;

                case "es-hn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_hn;

                case "es-mx":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_mx;

                case "es-ni":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_ni;

                case "es-pa":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_pa;

                case "es-pe":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_pe;

                case "es-pr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_pr;

                case "es-py":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_py;

                case "es-sv":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_sv;

                case "es-us":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_us;

                case "es-uy":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_uy;

                case "es-ve":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_es_ve;

                // The bare label "et" also appears as the second part of "am-et", "om-et" and
                // "ti-et". Those three reach their own properties and never this one.
                case "et":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_et;

                case "et-ee":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_et_ee;

                case "eu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_eu;

                case "eu-es":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_eu_es;

                case "fa":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fa;

                case "fa-ir":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fa_ir;

                case "ff":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ff;

                case "ff-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ff_ng;

                case "fi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fi;

                case "fi-fi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fi_fi;

                case "fo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fo;

                case "fo-fo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fo_fo;

                // Seventeen labels begin with "fr": the bare code and sixteen two-part forms from
                // "fr-be" to "fr-sn". Several of their second parts recur elsewhere, such as
                // "fr-ch" beside "de-ch" and "it-ch", or "fr-lu" beside "de-lu". Each full string
                // has its own entry.
                case "fr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr;

                case "fr-be":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_be;

                case "fr-ca":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_ca;

                case "fr-cd":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_cd;

                case "fr-ch":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_ch;

                case "fr-ci":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_ci;

                case "fr-cm":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_cm;

                case "fr-dz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_dz;

                case "fr-fr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_fr;

                case "fr-ht":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_ht;

                case "fr-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_in;

                case "fr-lu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_lu;

                case "fr-ma":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_ma;

                case "fr-mc":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_mc;

                case "fr-ml":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_ml;

                case "fr-re":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_re;

                case "fr-sn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fr_sn;

                case "fy":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fy;

                case "fy-nl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_fy_nl;

                case "ga":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ga;

                case "ga-ie":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ga_ie;

                case "gd":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gd;

                case "gd-gb":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gd_gb;

                case "gl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gl;

                case "gl-es":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gl_es;

                case "gn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gn;

                case "gn-py":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gn_py;

                case "gu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gu;

                case "gu-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_gu_in;

                case "ha":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ha;

                case "ha-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ha_ng;

                // "haw" begins with the same two letters as the "ha" label just above. Since
                // labels are compared as whole strings, "haw" reaches LanguageNameLocalization_haw
                // and never the "ha" entry.
                case "haw":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_haw;

                case "haw-us":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_haw_us;

                // Labels exist for both "he" and "iw", for both "id" and "in", and for both "yi"
                // and "ji". Each label names its own property, and the switch does not redirect
                // any one of these strings to another.
                case "he":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_he;

                case "he-il":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_he_il;

                case "hi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hi;

                case "hi-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hi_in;

                case "hr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hr;

                case "hr-ba":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hr_ba;

                case "hr-hr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hr_hr;

                case "hu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hu;

                case "hu-hu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hu_hu;

                case "hy":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hy;

                case "hy-am":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_hy_am;

                case "id":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_id;

                case "id-id":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_id_id;

                case "ig":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ig;

                case "ig-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ig_ng;

                // The label "in" has no two-part sibling, so "in-id" or any other "in-" form
                // returns null. It is also unrelated to the "-in" that ends labels such as "hi-in"
                // and "ta-in".
                case "in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_in;

                case "is":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_is;

                case "is-is":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_is_is;

                case "it":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_it;

                case "it-ch":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_it_ch;

                case "it-it":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_it_it;

                case "iu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_iu;

                case "iu-us":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_iu_us;

                // Like "in" above and "ji" below, "iw" stands alone with no hyphenated form
                // listed. Only the exact string "iw", in any letter case, reaches this property.
                case "iw":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_iw;

                case "ja":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ja;

                case "ja-jp":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ja_jp;

                case "ji":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ji;

                case "ka":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ka;

                case "ka-ge":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ka_ge;

                case "kk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kk;

                case "kk-kz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kk_kz;

                case "km":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_km;

                case "km-kh":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_km_kh;

                case "kn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kn;

                case "kn-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kn_in;

                case "ko":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ko;

                case "ko-kr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ko_kr;

                case "kok":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kok;

                case "kok-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kok_in;

                // Unlike most entries, "kr-ng" has no bare "kr" label beside it. The input "kr"
                // therefore falls through to the default and returns null, even though a two-part
                // form starting with it exists.
                case "kr-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_kr_ng;

                // Three first parts have both an "-in" and a "-pk" form: "ks" here, "sd" and "ur".
                // For each, the bare code and the two forms are three separate entries.
                case "ks":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ks;

                case "ks-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ks_in;

                case "ks-pk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ks_pk;

                case "ky":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ky;

                case "ky-kg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ky_kg;

                case "la":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_la;

                case "la-it":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_la_it;

                case "lo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_lo;

                case "lo-la":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_lo_la;

                case "lt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_lt;

                case "lt-lt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_lt_lt;

                case "lv":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_lv;

                case "lv-lv":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_lv_lv;

                case "mi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mi;

                case "mi-nz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mi_nz;

                case "mk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mk;

                case "mk-mk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mk_mk;

                case "ml":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ml;

                case "ml-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ml_in;

                // Three labels begin with "mn". "mni" and "mni-in" follow as a separate pair, and
                // their shared leading letters do not link them to the "mn" entries.
                case "mn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mn;

                // Five two-part labels end in "-cn": "bo-cn", "mn-cn", "sit-cn", "ug-cn" and
                // "zh-cn". The three-part "zh-hans-cn" ends the same way but is a sixth, separate
                // entry.
                case "mn-cn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mn_cn;

                case "mn-mn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mn_mn;

                case "mni":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mni;

                case "mni-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mni_in;

                case "mr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mr;

                case "mr-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mr_in;

                case "ms":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ms;

                case "ms-bn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ms_bn;

                case "ms-my":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ms_my;

                case "mt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mt;

                case "mt-mt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_mt_mt;

                case "my":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_my;

                case "my-mm":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_my_mm;

                // There are labels for "nb-no", "nn-no" and "zh-no", but none for the bare "no".
                // The input "no" returns null, while "NB-NO" lowers to "nb-no" and matches.
                case "nb":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nb;

                case "nb-no":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nb_no;

                case "ne":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ne;

                case "ne-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ne_in;

                case "ne-np":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ne_np;

                case "nic":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nic;

                case "nic-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nic_ng;

                case "nl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nl;

                case "nl-be":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nl_be;

                case "nl-nl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nl_nl;

                case "nn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nn;

                case "nn-no":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nn_no;

                case "nso":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nso;

                case "nso-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_nso_za;

                case "om":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_om;

                case "om-et":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_om_et;

                case "or":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_or;

                case "or-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_or_in;

                case "pa":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pa;

                case "pa-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pa_in;

                case "pap":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pap;

                case "pap-an":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pap_an;

                case "phi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_phi;

                case "phi-ph":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_phi_ph;

                case "pi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pi;

                case "pi-pk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pi_pk;

                case "pl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pl;

                case "pl-pl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pl_pl;

                case "ps":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ps;

                case "ps-af":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ps_af;

                case "pt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pt;

                case "pt-br":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pt_br;

                case "pt-pt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_pt_pt;

                // Four labels begin with "qu": the bare code, "qu-ec", "qu-pe" and "qu-rb".
                // "qu-EC" lowers to "qu-ec" and returns LanguageNameLocalization_qu_ec.
                case "qu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_qu;

                case "qu-ec":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_qu_ec;

                case "qu-pe":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_qu_pe;

                case "qu-rb":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_qu_rb;

                case "rm":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_rm;

                case "rm-it":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_rm_it;

                case "ro":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ro;

                // "ro-md" here and "ru-md" below end alike but return different properties, just
                // as "ro-ro" and "ru-ru" do.
                case "ro-md":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ro_md;

                case "ro-ro":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ro_ro;

                case "ru":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ru;

                case "ru-md":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ru_md;

                case "ru-ru":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ru_ru;

                case "sa":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sa;

                case "sa-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sa_in;

                case "sd":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sd;

                case "sd-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sd_in;

                case "sd-pk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sd_pk;

                case "se":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_se;

                case "se-se":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_se_se;

                case "si":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_si;

                case "si-lk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_si_lk;

                case "sit":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sit;

                case "sit-cn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sit_cn;

                case "sk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sk;

                case "sk-sk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sk_sk;

                case "sl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sl;

                case "sl-si":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sl_si;

                case "so":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_so;

                case "so-so":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_so_so;

                case "sq":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sq;

                case "sq-al":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sq_al;

                // Three labels begin with "sr": the bare code, "sr-hr" and "sr-yu". "sr-hr" and
                // "hr-hr" share a second part yet reach different properties, as do "hr-ba" and
                // "bs-ba".
                case "sr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sr;

                case "sr-hr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sr_hr;

                case "sr-yu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sr_yu;

                case "sv":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sv;

                case "sv-fi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sv_fi;

                case "sv-se":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_sv_se;

                case "syr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_syr;

                case "syr-sy":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_syr_sy;

                case "ta":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ta;

                case "ta-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ta_in;

                case "te":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_te;

                case "te-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_te_in;

                case "tg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tg;

                case "tg-tj":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tg_tj;

                case "th":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_th;

                case "th-th":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_th_th;

                // Three labels begin with "ti". The second parts "er" and "et" each pick a
                // different property, and this "et" has no link to the bare "et" label above.
                case "ti":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ti;

                case "ti-er":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ti_er;

                case "ti-et":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ti_et;

                case "tk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tk;

                case "tk-tm":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tk_tm;

                case "tn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tn;

                case "tn-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tn_za;

                case "tr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tr;

                case "tr-tr":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tr_tr;

                case "ts":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ts;

                case "ts-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ts_za;

                case "tt":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tt;

                case "tt-ru":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_tt_ru;

                case "ug":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ug;

                case "ug-cn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ug_cn;

                case "uk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_uk;

                case "uk-ua":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_uk_ua;

                case "ur":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ur;

                case "ur-in":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ur_in;

                case "ur-pk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ur_pk;

                case "uz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_uz;

                // Four labels begin with "uz". Besides "uz-uz", two take a four-letter second
                // part, "uz-cyrl" and "uz-latn". A longer form such as "uz-cyrl-uz" is not listed
                // and returns null.
                case "uz-cyrl":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_uz_cyrl;

                case "uz-latn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_uz_latn;

                case "uz-uz":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_uz_uz;

                case "ve":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ve;

                case "ve-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_ve_za;

                case "vi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_vi;

                case "vi-vn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_vi_vn;

                // The second part of "wen-de" is the same text as the bare "de" label. Matching on
                // the whole string keeps the two apart.
                case "wen":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_wen;

                case "wen-de":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_wen_de;

                case "xh":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_xh;

                // Eight labels end in "-za": "af-za", "en-za", "nso-za", "tn-za", "ts-za",
                // "ve-za", "xh-za" and "zu-za". Each needs its own resource property to exist,
                // since a reference to a property the resource class lacks stops the build.
                case "xh-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_xh_za;

                case "yi":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_yi;

                // "yi-il" and "he-il" end alike. Each returns its own property, and neither is
                // reached from the bare "yi" or "he" labels.
                case "yi-il":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_yi_il;

                case "yo":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_yo;

                case "yo-ng":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_yo_ng;

                // Ten labels begin with "zh". They are the bare code; the two-part forms "zh-cn",
                // "zh-hans", "zh-hant", "zh-hk", "zh-no", "zh-sg" and "zh-tw"; and the three-part
                // forms "zh-hans-cn" and "zh-hant-tw".
                case "zh":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh;

                case "zh-cn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_cn;

                // "zh-hans" and "zh-cn" are separate entries, and neither is used for
                // "zh-hans-cn". A code reaches only the entry whose full text it equals.
                case "zh-hans":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_hans;

                // Three-part codes work the same way: "ZH-Hans-CN" lowers to "zh-hans-cn" and
                // returns LanguageNameLocalization_zh_hans_cn, with both hyphens turned into
                // underscores in the property name. At ten characters, this label and "zh-hant-tw"
                // are the longest in the switch.
                case "zh-hans-cn":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_hans_cn;

                case "zh-hant":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_hant;

                // Listing "zh-hant-tw" before "zh-hant" and "zh-tw" has no effect. The input
                // "zh-tw" cannot hit it, and the input "zh-hant-tw" cannot hit "zh-hant".
                case "zh-hant-tw":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_hant_tw;

                case "zh-hk":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_hk;

                case "zh-no":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_no;

                case "zh-sg":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_sg;

                case "zh-tw":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zh_tw;

                // This is the last named entry before the default. Adding a code means placing a
                // lower-case label with its return anywhere in the switch and adding the matching
                // property to the shared resources.
                case "zu":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zu;

                case "zu-za":
                    return Localization.Resources.SharedStrings.LanguageNameLocalization_zu_za;

                // Reached by every lowered string that equals none of the labels above, such as
                // "", "xx", "en_us", or any three-part form other than the two "zh" ones. No
                // exception is thrown and nothing is logged.
                default:
                    // For an unknown code, callers receive null rather than the input code or an
                    // empty string, so any display text for that case has to be supplied by the
                    // caller.
                    return null;
            }
        }
        #endregion
    }
}
