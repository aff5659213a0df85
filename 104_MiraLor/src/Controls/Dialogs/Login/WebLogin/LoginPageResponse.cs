/*
 * Produces a complete HTML page with a title, two headings and a button whose click sends the
 * browser to a supplied URI. The constructor stores the five strings, and GetResponse later asks
 * the static GetResponseTemplate for one of three constant templates, chosen by ProductIdentifier
 * flags, then fills its numbered placeholders with string.Format. The three templates share
 * layout, styling and placeholder positions and differ mainly in their embedded logo and its box,
 * so the same argument order fits each. No state is shared beyond the stored fields, and the only
 * order needed is to construct before calling GetResponse.
 */
namespace MiraLor.Controls.Dialogs.Login.WebLogin;

public class LoginPageResponse
{
    /// <summary>
    /// Fallback template, returned when neither product flag is set. It is a string.Format pattern:
    /// {0} fills the page title, {1} the h1, {2} the h2, {3} the button label and {4} the value
    /// assigned to window.location.href on click. Because string.Format is applied, every literal
    /// CSS brace is written doubled, as {{ and }}, and yields one brace; adding a lone brace, or a
    /// placeholder above {4}, makes string.Format throw FormatException. In this verbatim string
    /// each "" yields one quote character, so the button ends up as
    /// onclick='window.location.href="{4}"'.
    /// </summary>
    const string DraraTorResponseTemplate = @"<html lang='en'>
            <head>
            <meta charset = 'UTF-8'>
            <meta name='viewport' content='width=device-width, initial-scale=1.0'>
            <meta http-equiv='X-UA-Compatible' content='ie=edge'>
            <title>{0}</title>
        <style>
        * {{
            box-sizing: border-box;
            -webkit-font-smoothing: antialiased;
        }}
        html,
        body {{
            height: 100%;
        }}
        body {{
            margin: 0;
            font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, 'Helvetica Neue', Arial, 'Noto Sans', sans-serif, 'Apple Color Emoji', 'Segoe UI Emoji', 'Segoe UI Symbol', 'Noto Color Emoji';
        }}
        .flex-wrap {{
            height: 100%;
            padding: 0;
            margin: 0;
            display: -webkit-box;
            display: -moz-box;
            display: -ms-flexbox;
            display: -webkit-flex;
            display: flex;
            align-items: center;
            justify-content: center;
            flex-direction: column;
        }}
        .p-top {{
            padding-top: 120px;
        }}
        .product-logo {{
            height: 100%;
            width: 100%;
            max-width: 100px;
            max-height: 100px;
        }}
        h1 {{
            font-size: 2.8em;
            line-height: 1em;
            font-weight: 700;
            margin: 25px 0;
        }}
        h2 {{
            font-size: 1.7em;
            line-height: 1.4em;
            text-align: center;
            font-weight: 400;
            margin: 0 0 30px;
        }}
        .button {{
            display: inline-block;
            background-color: #226ECF;
            color: #fff;
            cursor: pointer;
            border: none;
            border-radius: 5px;
            padding: 20px 40px;
            font-size: 1.2em;
            line-height: 1.2em;
            font-weight: 700;
            min-width: 140px;
        }}
        .button:hover {{
            background-color: #1a5aad;
        }}
        .row {{
            height: 600px;
            width: 600px;
            position: relative;
        }}
        .row::before {{
            content: '';
            z-index: -1;
            width: 100%;
            height: 100%;
            background-color: rgb(248, 248, 248);
            position: absolute;
            border-radius: 50%;
        }}
        @media only screen and(max-width: 600px)
        {{
                    .product - logo {{
                max - width: 75px;
                max - height: 75px;
            }}
                    .row {{
                max - height: 400px;
                max - width: 400px;
            }}
            h1 {{
                font - size: 2.1em;
                line - height: 1em;
                margin: 15px 0;
            }}
            h2 {{
                font - size: 1.2em;
                line - height: 1.2em;
                margin: 0 0 55px;
            }}
        }}
        @media only screen and(max-width: 450px)
        {{
                    .row {{
                max-height: 300px;
                max-width: 300px;
            }}
        }}
    </style>
</head>
<body>
    <div class='flex-wrap'>
        <div class='row flex-wrap p-top'>
            <div class='product-logo'>
<svg
            id='logo'
            viewBox='0 0 98 100'
            fill='none'
            xmlns='http://www.w3.org/2000/svg'
          >
            <path
              d='M97.3636 25.3828L86.1416 45.3006C85.2126 46.9356 83.5032 47.939 81.645 48.0134H59.1997C58.0853 47.939 57.0819 47.344 56.4868 46.4149L44.5954 25.5681C44.1492 24.5646 44.1492 23.4124 44.5954 22.409L56.4125 1.7109C57.044 0.59653 58.2706 -0.0350344 59.5338 0.00150239H82.7594C83.8738 0.0758808 84.8772 0.670908 85.4722 1.59999L97.3636 22.4468C97.8099 23.3759 97.8099 24.4537 97.3636 25.3828Z'
              fill='#16D316'
            />
            <path
              d='M86.1404 45.2999L97.3624 25.3822C97.5712 24.9464 97.6821 24.4779 97.6939 24.0068H71.2386L57.7266 47.5783C58.1715 47.8262 58.6726 47.9776 59.1985 48.0128H81.6438C83.5019 47.9384 85.2113 46.935 86.1404 45.2999Z'
              fill='#18A000'
            />
            <path
              d='M97.3636 77.3682L86.1416 97.2859C85.2126 98.9209 83.5032 99.9244 81.645 99.9988H59.1997C58.0853 99.9244 57.0819 99.3294 56.4868 98.4003L44.5954 77.5535C44.1492 76.55 44.1492 75.3978 44.5954 74.3943L56.4125 53.6963C57.044 52.5819 58.2706 51.9503 59.5338 51.9869H82.7594C83.8738 52.0612 84.8772 52.6563 85.4722 53.5853L97.3636 74.4322C97.8099 75.3612 97.8099 76.4391 97.3636 77.3682Z'
              fill='#FF3627'
            />
            <path
              d='M71.2393 75.9932L57.7246 99.5659C58.1683 99.8125 58.6693 99.9639 59.1939 99.9991H81.6536C83.5078 99.9221 85.2133 98.9187 86.1411 97.2876L97.3631 77.3698C97.5718 76.934 97.6841 76.4642 97.6958 75.9932H71.2393Z'
              fill='#D00000'
            />
            <path
              d='M53.1029 51.4687L41.8809 71.3865C40.9518 73.0215 39.2424 74.025 37.3843 74.0994H14.939C13.8246 74.025 12.8211 73.4299 12.2261 72.5009L0.334703 51.654C-0.111568 50.6506 -0.111568 49.4984 0.334703 48.4949L12.1517 27.7968C12.7833 26.6825 14.0099 26.0509 15.273 26.0874H38.4986C39.613 26.1618 40.6165 26.7568 41.2115 27.6859L53.1029 48.5328C53.5492 49.4618 53.5492 50.5397 53.1029 51.4687Z'
              fill='#28C6FF'
            />
            <path
              d='M26.9795 50.0918L13.4648 73.6645C13.9085 73.9112 14.4096 74.0625 14.9341 74.0977H37.3938C39.2481 74.0208 40.9535 73.0173 41.8813 71.3862L53.1033 51.4684C53.3121 51.0326 53.4243 50.5629 53.4361 50.0918H26.9795Z'
              fill='#0092D3'
            />
          </svg>
            </div>
            <h1>{1}</h1>
            <h2>{2}</h2>
            <button class='button' onclick='window.location.href=""{4}""'>{3}</button>
        </div>
    </div>
</body>
</html>";

    /// <summary>
    /// Template returned when ProductIdentifier.IsPdfEditor is true. It keeps the same placeholder
    /// positions as the fallback, so GetResponse fills it with the same argument order. It differs
    /// in wrapping the logo in a pdfextra-logo box of at most 100 by 100 pixels around an SVG fixed
    /// at 100px, and in giving the button no min-width, so a short label makes a narrower button
    /// here than in the other two templates. The doubled-brace and doubled-quote rules of the
    /// fallback apply here too.
    /// </summary>
    const string GalleTraPageResponseTemplate = @"<html lang='en'>
        <head>
        <meta charset = 'UTF-8'>
        <meta name='viewport' content='width=device-width, initial-scale=1.0'>
        <meta http-equiv='X-UA-Compatible' content='ie=edge'>
        <title>{0}</title>
        <style>
        * {{
            box-sizing: border-box;
            -webkit-font-smoothing: antialiased;
        }}
        html,
        body {{
            height: 100%;
        }}
        body {{
            margin: 0;
            font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, 'Helvetica Neue', Arial, 'Noto Sans', sans-serif, 'Apple Color Emoji', 'Segoe UI Emoji', 'Segoe UI Symbol', 'Noto Color Emoji';
        }}
        .flex-wrap {{
            height: 100%;
            padding: 0;
            margin: 0;
            display: -webkit-box;
            display: -moz-box;
            display: -ms-flexbox;
            display: -webkit-flex;
            display: flex;
            align-items: center;
            justify-content: center;
            flex-direction: column;
        }}
        .p-top {{
            padding-top: 120px;
        }}
        .pdfextra-logo {{
            height: 100%;
            width: 100%;
            max-width: 100px;
            max-height: 100px;
        }}
        h1 {{
            font-size: 2.8em;
            line-height: 1em;
            font-weight: 700;
            margin: 25px 0;
        }}
        h2 {{
            font-size: 1.7em;
            line-height: 1.4em;
            text-align: center;
            font-weight: 400;
            margin: 0 0 30px;
        }}
        .button {{
            display: inline-block;
            background-color: #226ECF;
            color: #fff;
            cursor: pointer;
            border: none;
            border-radius: 5px;
            padding: 20px 40px;
            font-size: 1.2em;
            line-height: 1.2em;
            font-weight: 700;
        }}
        .button:hover {{
            background-color: #1a5aad;
        }}
        .row {{
            height: 600px;
            width: 600px;
            position: relative;
        }}
        .row::before {{
            content: '';
            z-index: -1;
            width: 100%;
            height: 100%;
            background-color: rgb(248, 248, 248);
            position: absolute;
            border-radius: 50%;
        }}
        @media only screen and(max-width: 600px)
        {{
                .pdfextra - logo {{
            max - width: 75px;
            max - height: 75px;
            }}
                .row {{
            max - height: 400px;
            max - width: 400px;
            }}
            h1 {{
                font - size: 2.1em;
                line - height: 1em;
                margin: 15px 0;
            }}
            h2 {{
                font - size: 1.2em;
                line - height: 1.2em;
                margin: 0 0 55px;
            }}
        }}
        @media only screen and(max-width: 450px)
        {{
                    .row {{
                max-height: 300px;
                max-width: 300px;
            }}
        }}
    </style>
</head>
<body>
    <div class='flex-wrap'>
        <div class='row flex-wrap p-top'>
            <div class='pdfextra-logo'>
                <svg version='1.1' id='Layer_1' xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink' x='0px' y='0px'
	 width='100px' height='100px' viewBox='0 0 100 100' style='enable-background:new 0 0 100 100;' xml:space='preserve'>
<path class='st0' d='M23.8,0h52.3C89.3,0,100,10.7,100,23.8v52.3c0,13.2-10.7,23.8-23.8,23.8H23.8C10.7,100,0,89.3,0,76.2V23.8
	C0,10.7,10.7,0,23.8,0z' fill='#D32F2F'/>
<path class='st1' d='M24.3,52.1c-0.3,1.2,0.6,2.4,1.9,2.4h15.1c1.4,0,2.7-0.7,3.3-1.9l16-27.9c0.5-0.9,0.1-2-0.9-2.2
	c-5.4-1.3-11.1-0.9-16.4,1.2c-5.8,2.3-10.7,6.5-13.8,11.9c-0.1,0.2-1.5,2.9-1.5,3.1L24.3,52.1L24.3,52.1z' fill='#FFF0F0'/>
<path class='st1' d='M69.7,68.9c0.6,1,2,1.3,2.8,0.5c6.2-6,9.4-14.9,8.2-23.6c-1.1-8.5-6.4-16.2-13.8-20.4c-0.9-0.5-2-0.2-2.5,0.7
	L55.8,41c-0.7,1.2-0.7,2.7,0,3.8L69.7,68.9L69.7,68.9z' fill='#FFF0F0'/>
<path class='st1' d='M24,58.4c-0.9,0-1.6,0.6-1.9,1.4l-3.8,13.8c-0.1,0.2-0.1,0.4-0.1,0.6s0,0.4,0.1,0.6c0.1,0.6,0.4,1.1,0.9,1.5
	c0.4,0.4,1,0.6,1.6,0.6H57c3.2-0.4,6.4-1.4,9.2-2.9c0.9-0.5,1.2-1.6,0.7-2.5l-0.7-1.3l-5.6-9.9c-0.7-1.2-2-1.9-3.3-1.9L24,58.4
	L24,58.4L24,58.4z' fill='#FFF0F0'/>
</svg>
            </div>
            <h1>{1}</h1>
            <h2>{2}</h2>
            <button class='button' onclick='window.location.href=""{4}""'>{3}</button>
        </div>
    </div>
</body>
</html>";

    /// <summary>
    /// Template returned when IsPdfEditor is false and IsTelreZo is true, with its placeholders
    /// where the other two templates have them. The telrezo-logo box is capped at 120 by 80 pixels,
    /// matching the embedded SVG's 120 by 80 size, and the title element inside the SVG is fixed
    /// text, separate from the page title filled by {0}. As in every template, .row::before paints
    /// a light grey circle, set behind the content by its negative z-index, and below a 450px
    /// viewport the 600px row is capped at 300 pixels.
    /// </summary>
    const string TelreZoPageResponseTemplate = @"<html lang='en'>
        <head>
        <meta charset = 'UTF-8'>
        <meta name='viewport' content='width=device-width, initial-scale=1.0'>
        <meta http-equiv='X-UA-Compatible' content='ie=edge'>
        <title>{0}</title>
        <style>
        * {{
            box-sizing: border-box;
            -webkit-font-smoothing: antialiased;
        }}
        html,
        body {{
            height: 100%;
        }}
        body {{
            margin: 0;
            font-family: -apple-system, BlinkMacSystemFont, 'Segoe UI', Roboto, 'Helvetica Neue', Arial, 'Noto Sans', sans-serif, 'Apple Color Emoji', 'Segoe UI Emoji', 'Segoe UI Symbol', 'Noto Color Emoji';
        }}
        .flex-wrap {{
            height: 100%;
            padding: 0;
            margin: 0;
            display: -webkit-box;
            display: -moz-box;
            display: -ms-flexbox;
            display: -webkit-flex;
            display: flex;
            align-items: center;
            justify-content: center;
            flex-direction: column;
        }}
        .p-top {{
            padding-top: 120px;
        }}
        .telrezo-logo {{
            height: 100%;
            width: 100%;
            max-width: 120px;
            max-height: 80px;
        }}
        h1 {{
            font-size: 2.8em;
            line-height: 1em;
            font-weight: 700;
            margin: 25px 0;
        }}
        h2 {{
            font-size: 1.7em;
            line-height: 1.4em;
            text-align: center;
            font-weight: 400;
            margin: 0 0 30px;
        }}
        .button {{
            display: inline-block;
            background-color: #226ECF;
            color: #fff;
            cursor: pointer;
            border: none;
            border-radius: 5px;
            padding: 20px 40px;
            font-size: 1.2em;
            line-height: 1.2em;
            font-weight: 700;
            min-width: 140px;
        }}
        .button:hover {{
            background-color: #1a5aad;
        }}
        .row {{
            height: 600px;
            width: 600px;
            position: relative;
        }}
        .row::before {{
            content: '';
            z-index: -1;
            width: 100%;
            height: 100%;
            background-color: rgb(248, 248, 248);
            position: absolute;
            border-radius: 50%;
        }}
        @media only screen and(max-width: 600px)
        {{
                .telrezo - logo {{
            max - width: 75px;
            max - height: 75px;
            }}
                .row {{
            max - height: 400px;
            max - width: 400px;
            }}
            h1 {{
                font - size: 2.1em;
                line - height: 1em;
                margin: 15px 0;
            }}
            h2 {{
                font - size: 1.2em;
                line - height: 1.2em;
                margin: 0 0 55px;
            }}
        }}
        @media only screen and(max-width: 450px)
        {{
                    .row {{
                max-height: 300px;
                max-width: 300px;
            }}
        }}
    </style>
</head>
<body>
    <div class='flex-wrap'>
        <div class='row flex-wrap p-top'>
            <div class='telrezo-logo'>
                <svg width='120px' height='80px' viewBox='0 0 120 80' version='1.1' xmlns='http://www.w3.org/2000/svg' xmlns:xlink='http://www.w3.org/1999/xlink'>
    <title>icons_logos/ic_TelreZo_logo_gradients</title>
    <g id='Empty-states' stroke='none' stroke-width='1' fill='none' fill-rule='evenodd'>
        <g id='icons_logos/ic_TelreZo_logo_gradients' fill-rule='nonzero'>
            <g id='TelreZo-Primary'>
                <path d='M7.57193124,32.0986901 C7.39745247,31.8392127 7.26435648,31.5758542 7.17711708,31.3158222 C7.08987771,31.0563449 7.04569878,30.7929864 7.04569878,30.5329544 C7.04569878,30.2729227 7.08987771,30.0101185 7.17711708,29.7500865 C7.26435648,29.4900548 7.31244999,29.115254 8.3861655,27.9952873 C9.45988101,26.8753205 9.76969266,26.4639268 11.4725383,25.2707741 C13.1960754,24.063206 15.0521493,23.0208608 16.989311,22.1714603 C17.9713133,21.7412156 18.9857508,21.3558805 20.0052213,21.0265438 C21.0397909,20.6922171 22.1023219,20.4077899 23.1637344,20.1810243 C24.2430421,19.9503777 25.3469559,19.7740661 26.4435997,19.6576339 C27.5609349,19.5384295 28.6972838,19.4779957 29.8224482,19.4779957 C30.4616445,19.4779957 31.1232099,19.4779957 31.7735907,19.5123709 C32.5028223,19.5511817 33.1414593,19.6304664 33.7247331,19.7546607 C33.7180224,19.7651951 33.7096338,19.7790561 33.7012455,19.7923626 L33.6839094,19.820639 L33.6811134,19.8250745 C33.2421201,20.5652505 32.8215816,21.3220597 32.4323598,22.0744334 C32.0386641,22.8356782 31.6656597,23.6130016 31.3234131,24.3847807 C30.9778107,25.1654307 30.6545778,25.9621595 30.3626613,26.7522351 C30.0673896,27.5522905 29.7967238,28.3667614 29.5584931,29.1729156 C29.3169071,29.9901588 29.1016048,30.8207081 28.9181784,31.642387 C28.7325151,32.4757087 28.5753724,33.3217825 28.451224,34.1567677 C28.3248388,35.0050593 28.2280925,35.8649941 28.1648999,36.7121769 C28.1000296,37.5732207 28.0675944,38.4453532 28.0675944,39.304179 C28.0675944,40.9924456 28.1660183,41.3888696 28.253817,42.8004714 C28.3013512,43.5689236 28.3639846,44.3207428 28.438921,45.0348604 C28.517772,45.7844619 28.613959,46.5202024 28.7241267,47.2215677 C28.8393274,47.9528726 28.9741011,48.6719801 29.1245331,49.3594844 C29.2805574,50.0719384 29.45951,50.7744127 29.6552394,51.4469473 C29.8571203,52.1411046 30.0847257,52.8263914 30.3307854,53.4828471 C30.584115,54.1587081 30.8922492,54.8456581 31.1942316,55.486035 L7.57081278,32.0959179 L7.57193124,32.0986901 Z' id='Path' fill='#0092D3'></path>
                <path d='M54.385368,79.9994456 C52.6310736,79.9994456 51.5786088,77.9130916 52.982268,76.5220044 L55.0871979,74.4356504 L56.4902979,73.044563 L103.913292,26.0569686 C105.316392,24.6658812 107.070687,24.6658812 108.824981,25.3617021 C116.192235,30.2302308 120.330514,38.2590616 119.979319,46.6055861 C119.27749,65.0373553 103.187975,79.9911289 84.5948013,79.9911289 L54.385368,80 L54.385368,79.9994456 Z' id='Path' fill='#15D316'></path>
                <path d='M4.9279068,36.207083 C3.87544191,35.1636287 2.12114735,35.5118166 1.41987691,36.9023493 C0.367412025,40.3797908 0,43.8223022 0,47.3002981 C0.350635221,63.6451591 10.6767586,79.9844759 29.6205673,79.9844759 L43.9848675,79.9844759 C46.1820699,79.9844759 46.7698173,77.3226142 45.366717,76.27916 L4.9279068,36.207083 L4.9279068,36.207083 Z' id='Path' fill='#FF3627'></path>
                <path d='M100.911922,17.3894241 C93.5446674,6.95599141 82.0911429,0 67.7078289,0 C53.3245149,0.347633239 40.6949361,8.34707879 33.6788763,19.8239656 C30.1708464,25.7365029 28.0659167,32.3443067 28.0659167,39.2997437 C28.0659167,45.5599141 28.7095868,50.2421511 31.1657109,55.4594219 L47.5253325,71.7371959 C48.5246709,72.7712246 49.5597999,73.330099 51.219585,71.576963 L96.0007917,27.1275903 L100.561286,22.6061404 C101.964386,21.215053 101.964386,19.1281447 100.911922,17.3894241 L100.911922,17.3894241 Z' id='Path' fill='#28C6FF'></path>
            </g>
        </g>
    </g>
</svg>
            </div>
            <h1>{1}</h1>
            <h2>{2}</h2>
            <button class='button' onclick='window.location.href=""{4}""'>{3}</button>
        </div>
    </div>
</body>
</html>";
    /// <summary>
    /// Text for the page's title element, passed as format argument {0}. These five fields are set
    /// only by the constructor and read only by GetResponse.
    /// </summary>
    string title;
    /// <summary>
    /// Main heading text, format argument {1}, shown in the h1.
    /// </summary>
    string body1;
    /// <summary>
    /// Secondary text, format argument {2}, shown centred in the h2.
    /// </summary>
    string body2;
    /// <summary>
    /// Label of the page's single button, format argument {3}.
    /// </summary>
    string buttonText;
    /// <summary>
    /// Target for the button, format argument {4}; it is placed between double quotes inside a
    /// single-quoted onclick attribute and assigned to window.location.href when the button is
    /// clicked.
    /// </summary>
    string buttonProtocolUri;


    /// <summary>
    /// Only stores the arguments: no template is chosen and nothing is formatted yet, so the
    /// product flags are read later, inside GetResponse. Null arguments are accepted here, and
    /// string.Format renders each null as an empty string, so a null buttonText gives a button with
    /// no label.
    /// </summary>
    public LoginPageResponse(string title, string body1, string body2, string buttonText, string buttonProtocolUri)
    {
        this.title = title;
        this.body1 = body1;
        this.body2 = body2;
        this.buttonText = buttonText;
        this.buttonProtocolUri = buttonProtocolUri;
    }

    /// <summary>
    /// Static and independent of any instance, so the raw pattern is available without a
    /// LoginPageResponse. It returns one of the three constants and never null; the result still
    /// holds its {0} to {4} placeholders and doubled braces, so it has to go through string.Format
    /// before it is usable HTML.
    /// </summary>
    public static string GetResponseTemplate()
    {
        // Flags are tested in order: IsPdfEditor first, so when it and IsTelreZo are both true the
        // GalleTra template wins, and TelreZo is used only when IsPdfEditor is false.
        if (MiraLor.Utils.Products.ProductIdentifier.IsPdfEditor)
        {
            return GalleTraPageResponseTemplate;
        }
        else if (MiraLor.Utils.Products.ProductIdentifier.IsTelreZo)
        {
            return TelreZoPageResponseTemplate;
        }
        else
        {
            // Reached when both flags are false; the DraraTor template is the default whenever
            // neither check matches.
            return DraraTorResponseTemplate;
        }
    }

    /// <summary>
    /// Builds the final HTML anew on each call and keeps no cached copy, so repeated calls cost a
    /// full format each time.
    /// </summary>
    public string GetResponse()
    {
        // The template is looked up here rather than in the constructor, so the flags are read at
        // formatting time; if they change between calls, the same instance yields a page with a
        // different logo but the same five texts.
        var template = GetResponseTemplate();
        // Argument order must match the placeholders: title for {0}, body1 for {1}, body2 for {2},
        // buttonText for {3} and buttonProtocolUri for {4}. For example, the values "Signed in",
        // "Welcome", "You can close this tab", "Open" and a URI U give <title>Signed in</title>,
        // <h1>Welcome</h1>, <h2>You can close this tab</h2> and a button labelled Open whose click
        // sets window.location.href to U, while each {{ in the CSS comes out as a single brace.
        return string.Format(template, title, body1, body2, buttonText, buttonProtocolUri);
    }
}
