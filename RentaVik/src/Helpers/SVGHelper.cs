/*
 * Turns a chart description in JSON-like text into an SVG bar chart saved under the app's local
 * data folder, returning that file's path. GenerateSVG strips whitespace, then uses GetValue's
 * plain substring search, not a JSON parser, to read the settings and each entry under "program".
 * It draws the bars, a marker per line value and one path joining the markers, repeating the bar
 * set side by side loop times.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using static System.String;
using Xamarin.Essentials;

namespace RentaVik.Helpers
{
    public class SVGHelper
    {
        private static string SVGUrl;

        public static string GenerateSVG(string name, string json) 
        {
            // Removing whitespace lets GetValue match keys written as "key": exactly; spaces
            // inside string values are removed too.
            var str = new string[] { " ", "\n", "\r", "\t" };
            for (int i = 0; i < str.Length; i++)
                json = json.Replace(str[i], "");

            //提取配置参数
            int p = 0;
            int length = 0;

            // p is still 0, so each setting is the first occurrence of its key anywhere in the
            // text.
            string bg_color = GetValue(json, "\"bg_color\":", p, out length);
            string line_color = GetValue(json, "\"line_color\":", p, out length);

            double max_value = double.Parse(GetValue(json, "\"max_value\":", p, out length), CultureInfo.InvariantCulture);

            int loop = int.Parse(GetValue(json, "\"loop\":", p, out length));

            //提取习题信息
            List<string> ListColor = new List<string>();
            List<string> ListValue = new List<string>();
            List<string> ListMaxValue = new List<string>();

            // Each pass reads one entry from its opening brace; l ends at that entry's closing
            // brace, so the next search starts there and the loop stops when IndexOf returns -1.
            p = json.IndexOf("{", json.IndexOf("\"program\":"));
            while (p > 0)
            {
                int l, ml=0;

                ListColor.Add(GetValue(json, "\"bar_color\":", p, out l));
                if (l > ml) ml = l;
                ListValue.Add(GetValue(json, "\"bar_value\":", p, out l));
                if (l > ml) ml = l;
                ListMaxValue.Add(GetValue(json, "\"line_value\":", p, out l));
                if (l > ml) ml = l;

                p = json.IndexOf("{", l);
            }
            
            //设定画布
            var str2 = new StringBuilder();
            double w = 210;
            double h = 200;
            double border = 5;
            double barwidth = 20;
            double linewidth = 0.5;

            str2.Append(Format("<svg width=\"{0}mm\" height=\"{1}mm\" version=\"1.1\" viewBox=\"0 0 {2} {3}\" " +
                "xmlns=\"http://www.w3.org/2000/svg\">",w,h,w,h));

            str2.Append(Format("<rect width=\"{0}\" height=\"{1}\"  fill=\"none\" stroke-opacity=\"0\" " +
                "fill-rule=\"evenodd\" style=\"paint-order:markers fill stroke\" />", w, h));//画背景

            //画柱子和线条
            for (int i = 0; i < loop; i++)
            {
                for (int j = 0; j < ListColor.Count; j++)
                {
                    // Values above max_value are clamped and written back, so later repeats reuse
                    // the clamped value.
                    ListValue[j] = Math.Min(double.Parse(ListValue[j], CultureInfo.InvariantCulture), max_value).ToString(CultureInfo.InvariantCulture);

                    // The plot height is h minus both borders, 190; with max_value 100 a value of
                    // 50 gives height 95 and y = 200 - 5 - 95 = 100. x adds 20 per bar plus a full
                    // set per repeat: second of three bars in the second repeat sits at 20 + 5 +
                    // 60 = 85.
                    str2.Append(Format(CultureInfo.InvariantCulture, "<rect x=\"{0}\" y=\"{1}\" width=\"20\" height=\"{2}\" fill=\"{3}\" fill-rule=\"evenodd\" " +
                        "stroke=\"{4}\" stroke-linecap=\"round\" stroke-linejoin=\"round\" stroke-width=\"{5}\" " +
                        "style=\"paint-order:markers fill stroke\" />", barwidth * j + border + barwidth * ListColor.Count * i,
                        h - border - double.Parse(ListValue[j], CultureInfo.InvariantCulture) / max_value * (h - border * 2),
                        double.Parse(ListValue[j], CultureInfo.InvariantCulture) / max_value * (h - border * 2),
                        ListColor[j], line_color, linewidth));//下边开始和底线的距离，长边长度
                }
            }

            //画上面的点
            double StEX = 1.5;
            double StEY = 2.5;
            StringBuilder ml2 = new StringBuilder();
            for (int i = 0; i < loop; i++)
            {
                for (int j = 0; j < ListMaxValue.Count; j++)
                {
                    // Entries without a line value get no marker and no path point, so the line
                    // joins only those that have one.
                    if (ListMaxValue[j].Length != 0)
                    {
                        ListMaxValue[j] = Math.Min(double.Parse(ListMaxValue[j], CultureInfo.InvariantCulture), max_value).ToString(CultureInfo.InvariantCulture);

                        double cx = barwidth * j + border + barwidth / 2 + barwidth * ListMaxValue.Count * i;
                        double cy = h - border - double.Parse(ListMaxValue[j], CultureInfo.InvariantCulture) / max_value * (h - border * 2);

                        ml2.Append(cx.ToString(CultureInfo.InvariantCulture));
                        ml2.Append(" ");
                        ml2.Append(cy.ToString(CultureInfo.InvariantCulture));
                        ml2.Append(" ");
                        str2.Append(Format(CultureInfo.InvariantCulture, "<circle cx=\"{0}\" cy=\"{1}\" r=\"{2}\" fill=\"{3}\" " +
                            "fill-rule=\"evenodd\" style=\"paint-order:markers fill stroke\" />", cx, cy, StEY, line_color));
                    }
                }
            }

            // ml2 holds x y pairs; in SVG path syntax the pairs after the move-to are implied
            // line-to points.
            str2.Append(Format(CultureInfo.InvariantCulture, "<path d=\"M {0}\" fill=\"none\" stroke=\"{1}\" stroke-linecap=\"round\" " +
                "stroke-linejoin=\"round\" stroke-width=\"{2}\" />", ml2.ToString().Trim(), line_color, StEX));

            str2.Append("</svg>");

            //输出SVG到文件
            File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name + ".svg"), str2.ToString());
            SVGUrl = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name + ".svg");
            return SVGUrl;
        }

        /// <summary>
        /// 提取"原"程序中的关键数据
        /// </summary>
        static string GetValue(string json, string name, int start, out int end)
        {
            int r = json.IndexOf("}", start);

            int found = json.IndexOf(name, start);
            start = found + name.Length;

            // Each name starts with a quote, so a matching key is found at index 1 and passes the
            // > 0 test.
            if (name.IndexOf("line_value") > 0)
            {
                end = r;

                if (found < 0 || start > r) return "";
            }
            else if (name.IndexOf("bar_value") > 0 || name.IndexOf("loop") > 0 || name.IndexOf("max_value") > 0)
            {
                end = json.IndexOf(",", start);
            }
            else
            {
                start += 1;
                end = json.IndexOf("\"", start);
            }

            return json.Substring(start, end - start);
        }
    }
}
