/*
 * Draws receipt pages for a checkout through one shared PrintDocument, choosing the layout in the
 * constructor from the callback's type. For alipay_se/alipay_hs and weixin_se/weixin_hs it prints
 * one payment slip: a header, the amount in large type, wallet fields, then an order-number
 * barcode, store details and a signature box. For order_sn it prints a full receipt on printer1,
 * then category 0 and category 1 item slips on printer2 and printer3, each only when the order has
 * items of that category. Every page handler draws top to bottom by advancing the shared topnum
 * cursor, so each layout must start from a known cursor value. Goods and their totals are read
 * from MySQL by order number, and payments are read from the in-memory GlovalVariable.BuyPay.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;
using BarCode;

using SuperClass;
using SuperClass.SetupSystem;

namespace EvbeVio
{
    /// <summary>
    /// One instance prints once: all work happens inside the constructor, so creating a PrintPay
    /// sends pages to the printer.
    /// </summary>
    class PrintPay
    {
        /// <summary>
        /// Payment result whose type picks the layout; its amounts, account, trade numbers and
        /// order_sn fill the printed fields.
        /// </summary>
        CallbackInfo Callbackinfo;
        PrintDialog dlg = new PrintDialog();
        /// <summary>
        /// Shared by every layout; the order_sn path retargets it to several printers in turn and
        /// swaps its PrintPage handler between prints.
        /// </summary>
        PrintDocument docToPrint = new PrintDocument();
        /// <summary>
        /// Body text font; almost every label and value uses it.
        /// </summary>
        Font PrintFont = new Font("Microsoft JhengHei", 8, FontStyle.Regular);
        /// <summary>
        /// Larger font for item rows on the restaurant and kitchen slips.
        /// </summary>
        Font PrintFont2 = new Font("Microsoft JhengHei", 16, FontStyle.Regular);
        /// <summary>
        /// Largest font, used only for the paid amount on the wallet slips.
        /// </summary>
        Font PrintFont3 = new Font("Arial", 27, FontStyle.Regular);
        Brush PrintColor = Brushes.Black;//黑色

        /// <summary>
        /// Vertical drawing cursor shared by all draw helpers; each helper reads it and leaves it
        /// at the last row it used, so helpers must run in layout order.
        /// </summary>
        int topnum = 0;
        /// <summary>
        /// Set by print_data and isprint_foodtype to whether their last detail query returned any
        /// rows.
        /// </summary>
        bool spil_print = false;

        /// <summary>
        /// Stores the callback before printing because every page handler reads Callbackinfo while
        /// the page is being drawn.
        /// </summary>
        public PrintPay(CallbackInfo callbackinfo)
        {
            this.Callbackinfo = callbackinfo;
            // Printing starts here; by the time the constructor returns, the pages have already
            // been sent.
            SearchPrint(callbackinfo.type);
        }

        //居中
        StringFormat center()
        {
            // A new StringFormat on each call; with Center alignment, DrawString treats the given
            // X as the middle of the text.
            StringFormat mysf = new StringFormat();
            mysf.Alignment = StringAlignment.Center;
            return mysf;
        }
        //向右
        StringFormat far()
        {
            // With Far alignment, DrawString ends the text at the given X, so amounts drawn at x
            // 275 line up on their right edge.
            StringFormat mysf = new StringFormat();
            mysf.Alignment = StringAlignment.Far;
            return mysf;
        }
        /// <summary>
        /// Moves the cursor down first and then returns the point, so every call starts a new row.
        /// Example: with topnum 0, SetXY(180) three times gives y 16, 32 and 48.
        /// </summary>
        Point SetXY(int x,int y=16)
        {
            return new Point(x, topnum+=y);
        }

        //SQL 字符串转义
        static string SqlText(string value)
        {
            // Null becomes an empty literal instead of throwing.
            if (value == null)
                return "";
            // Doubles backslashes and single quotes so the value fits inside a single-quoted MySQL
            // literal. Example: O'Neil becomes O''Neil and a\b becomes a\\b.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        //判断打印类型
        void SearchPrint(string typename)
        {
            // Unknown type strings fall through to default and print nothing.
            switch (typename)
            {
                // The _se and _hs variants of each wallet share one handler; TopPrint checks the
                // same type strings to pick the logo.
                case "alipay_se":
                    docToPrint.PrintPage += new PrintPageEventHandler(alipay_se);
                    docToPrint.Print();//打印
                    break;
                // Same Alipay layout as alipay_se.
                case "alipay_hs":
                    docToPrint.PrintPage += new PrintPageEventHandler(alipay_se);
                    docToPrint.Print();//打印
                    break;
                // WeChat slips read cash_fee, bank_type, appid and transaction_id in place of the
                // Alipay fields.
                case "weixin_se":
                    docToPrint.PrintPage += new PrintPageEventHandler(weixin_se);
                    docToPrint.Print();//打印
                    break;
                case "weixin_hs":
                    docToPrint.PrintPage += new PrintPageEventHandler(weixin_se);
                    docToPrint.Print();//打印
                    break;
                // Up to six configured printers are checked in order; a printer counts as
                // configured only when its entry is non-null and has a printer name.
                case "order_sn":

                    // Chooses between the restaurant layout (false) and the shop layout (true) for
                    // printer1.
                    bool isfood = false;

                    //根据设置的打印机打印
                    if (setupSystem.setupsystem.printer1 != null && !String.IsNullOrEmpty( setupSystem.setupsystem.printer1.printName))
                    {
                        // Changing PrinterName on the shared document redirects every later Print
                        // call until another block changes it.
                        docToPrint.PrinterSettings.PrinterName = setupSystem.setupsystem.printer1.printName; //设置打印机名
                        // A null amount falls back to "0"; any text that is not a whole number in
                        // short range makes short.Parse throw and stops the rest of the printing.
                        docToPrint.PrinterSettings.Copies = short.Parse(setupSystem.setupsystem.printer1.amount ?? "0"); //打印份数

                        // The handler is attached only for this print; the matching removal below
                        // keeps it from also firing on the next printer.
                        if (!isfood)
                        {
                            docToPrint.PrintPage += new PrintPageEventHandler(Print_order_eat);
                        }
                        else
                        {
                            docToPrint.PrintPage += new PrintPageEventHandler(Print_order);
                        }
                        // Print runs the attached handler synchronously for each page, so the
                        // removal after it runs only once the page is drawn.
                        docToPrint.Print();//打印
                        if (!isfood)
                        {
                            // Removing with a new delegate instance works because delegate
                            // equality compares target and method, not identity.
                            docToPrint.PrintPage -= new PrintPageEventHandler(Print_order_eat);
                        }
                        else
                        {
                            docToPrint.PrintPage -= new PrintPageEventHandler(Print_order);
                        }

                        // The handler resets topnum itself; setting it again here ensures the next
                        // printer starts at the top of its page either way.
                        topnum = 0;
                    }
                  
                    // printer2 receives a slip containing only category 0 items.
                    if (setupSystem.setupsystem.printer2 != null && !String.IsNullOrEmpty(setupSystem.setupsystem.printer2.printName))
                    {
                        docToPrint.PrinterSettings.PrinterName = setupSystem.setupsystem.printer2.printName; //设置打印机名
                        docToPrint.PrinterSettings.Copies = short.Parse(setupSystem.setupsystem.printer2.amount ?? "0"); //打印份数
                        // The handler is attached before the check and removed whether or not a
                        // page prints, so the document holds no handler when the next printer is
                        // set up.
                        docToPrint.PrintPage += new PrintPageEventHandler(Print_order_eat_Pending0);
                        // Skips the slip when the order has no category 0 lines, so no blank slip
                        // comes out.
                        if (isprint_foodtype(Callbackinfo.order_sn, 0))
                        {
                            docToPrint.Print();//打印
                        }
                        // Detaching here keeps the category 0 layout off the printer3 pages.
                        docToPrint.PrintPage -= new PrintPageEventHandler(Print_order_eat_Pending0);
                        topnum = 0;
                    }
                    // printer3 receives a slip containing only category 1 items.
                    if (setupSystem.setupsystem.printer3 != null && !String.IsNullOrEmpty(setupSystem.setupsystem.printer3.printName))
                    {
                        docToPrint.PrinterSettings.PrinterName = setupSystem.setupsystem.printer3.printName; //设置打印机名
                        docToPrint.PrinterSettings.Copies = short.Parse(setupSystem.setupsystem.printer3.amount??"0"); //打印份数
                        docToPrint.PrintPage += new PrintPageEventHandler(Print_order_eat_Pending1);
                        // Prints only when at least one line has parent_num 1.
                        if (isprint_foodtype(Callbackinfo.order_sn, 1))
                        {
                            docToPrint.Print();//打印
                        }
                        docToPrint.PrintPage -= new PrintPageEventHandler(Print_order_eat_Pending1);
                    }
                    // Printers 4 to 6 receive the same name and copy settings; these blocks attach
                    // no handler and call no Print.
                    if (setupSystem.setupsystem.printer4 != null && !String.IsNullOrEmpty(setupSystem.setupsystem.printer4.printName))
                    {
                        docToPrint.PrinterSettings.PrinterName = setupSystem.setupsystem.printer4.printName; //设置打印机名
                        docToPrint.PrinterSettings.Copies = short.Parse(setupSystem.setupsystem.printer4.amount ?? "0"); //打印份数
                    }
                    if (setupSystem.setupsystem.printer5 != null && !String.IsNullOrEmpty(setupSystem.setupsystem.printer5.printName))
                    {
                        docToPrint.PrinterSettings.PrinterName = setupSystem.setupsystem.printer5.printName; //设置打印机名
                        docToPrint.PrinterSettings.Copies = short.Parse(setupSystem.setupsystem.printer5.amount??"0"); //打印份数
                    }
                    if (setupSystem.setupsystem.printer6 != null && !String.IsNullOrEmpty(setupSystem.setupsystem.printer6.printName))
                    {
                        docToPrint.PrinterSettings.PrinterName = setupSystem.setupsystem.printer6.printName; //设置打印机名
                        docToPrint.PrinterSettings.Copies = short.Parse(setupSystem.setupsystem.printer6.amount ?? "0"); //打印份数 
                    }

                    break;
                default:
                    break;
            }

        }

        //支付宝_扫
        void alipay_se(object sender, PrintPageEventArgs e)
        {
            // TopPrint resets topnum to 0 and draws the logo and header, so this layout always
            // starts at the top.
            TopPrint(sender,e);
            
            // "N" formats the amount with group separators and two decimals in the current
            // culture, e.g. 1234.5 prints as 1,234.50.
            e.Graphics.DrawString(Callbackinfo.buyer_pay_amount.ToString("N"), PrintFont3, PrintColor, SetXY(e.PageBounds.Width/2), center());
            // The 42-unit step leaves room below the 27-point amount before the label line.
            e.Graphics.DrawString("付款金额", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2,42), center());

            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            // Alipay slips show point_amount, buyer_logon_id and trade_no.
            e.Graphics.DrawString("积分宝支付金额：" + Callbackinfo.point_amount, PrintFont, PrintColor, SetXY(9));            
            e.Graphics.DrawString("买家账号：" + Callbackinfo.buyer_logon_id, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("交易码：" + Callbackinfo.trade_no, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            BottomPrint(sender, e);
        }

        //个人支付宝版
        void alipay_person_se(object sender, PrintPageEventArgs e)
        {
            // Resets the cursor itself because it draws its own header instead of calling
            // TopPrint.
            topnum = 0;

            // The logo sits at a fixed spot (9,14) regardless of topnum; text at x 180 runs beside
            // it.
            Rectangle imgRect = new Rectangle(9, 14, 130, 44);
            e.Graphics.DrawImage(Resource.alipay_print, imgRect);
            // The first line lands at y 16, inside the band the logo covers.
            e.Graphics.DrawString("版本号：2.0.0.0", PrintFont, PrintColor, SetXY( 180));

            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));


            // Same amount block as alipay_se: large centered amount, then the label 42 units
            // lower.
            e.Graphics.DrawString(Callbackinfo.buyer_pay_amount.ToString("N"), PrintFont3, PrintColor, SetXY(e.PageBounds.Width / 2), center());
            e.Graphics.DrawString("付款金额", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2, 42), center());

            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("积分宝支付金额：" + Callbackinfo.point_amount, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("买家账号：" + Callbackinfo.buyer_logon_id, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("交易码：" + Callbackinfo.trade_no, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            BottomPrint(sender, e);
        }

        //微信_扫
        void weixin_se(object sender, PrintPageEventArgs e)
        {
            
            // Resets the cursor and draws the header with the WeChat logo, chosen from
            // Callbackinfo.type.
            TopPrint(sender, e);

            // cash_fee is the figure printed as the paid amount on WeChat slips.
            e.Graphics.DrawString(Callbackinfo.cash_fee.ToString("N"), PrintFont3, PrintColor, SetXY(e.PageBounds.Width / 2), center());
            e.Graphics.DrawString("付款金额", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2,42), center());
            
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            // WeChat slips show bank_type, appid and transaction_id.
            e.Graphics.DrawString("付款银行：" + Callbackinfo.bank_type, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("微信账号：" + Callbackinfo.appid, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("交易码：" + Callbackinfo.transaction_id, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            BottomPrint(sender, e);
        }

        /// <summary>
        /// WeChat slip that draws its own header: WeChat logo, store number and cashier line, then
        /// the same body as weixin_se.
        /// </summary>
        void weixin_person_se(object sender, PrintPageEventArgs e)
        {
            // Resets the cursor because TopPrint is not called here.
            topnum = 0;

            // 144 units wide, the same logo box TopPrint uses.
            Rectangle imgRect = new Rectangle(9, 14, 144, 44);
            // Code128 barcode generator from the BarCode library, set to subset A and a 20-point
            // value font.
            BarCode.Code128 bc = new BarCode.Code128();
            BarCode.Code128.Encode type = new BarCode.Code128.Encode();
            type = BarCode.Code128.Encode.Code128A;

            bc.ValueFont = new Font("宋体", 20);
            // Builds a barcode image of out_trade_no.
            Bitmap a = bc.GetCodeImage(Callbackinfo.out_trade_no, type);

            // Logo at fixed coordinates; header text at x 180 fills the rows beside it.
            e.Graphics.DrawImage(Resource.weixin_print, imgRect);
            e.Graphics.DrawString("版本号：2.0.0.0", PrintFont, PrintColor, SetXY(180));
            e.Graphics.DrawString("商店号：" + staticVariable.license.store, PrintFont, PrintColor, SetXY(180));
            e.Graphics.DrawString("收银员：" , PrintFont, PrintColor, SetXY(180));
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));


            e.Graphics.DrawString(Callbackinfo.cash_fee.ToString("N"), PrintFont3, PrintColor, SetXY(e.PageBounds.Width / 2), center());
            e.Graphics.DrawString("付款金额", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2, 42), center());
            
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("付款银行：" + Callbackinfo.bank_type, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("微信账号：" + Callbackinfo.appid, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("交易码：" + Callbackinfo.transaction_id, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
            BottomPrint(sender, e);
        }

        //上方
        void TopPrint(object sender, PrintPageEventArgs e)
        {
            // Every wallet slip begins here, so the cursor restarts at 0 for each page.
            topnum = 0;

            // Logo box at (9,14), 144 by 44; the three header lines at y 16, 32 and 48 sit to its
            // right.
            Rectangle imgRect = new Rectangle(9, 14, 144, 44);
              BarCode.Code128 bc = new BarCode.Code128();
                 BarCode.Code128.Encode type = new BarCode.Code128.Encode();
                type = BarCode.Code128.Encode.Code128A;

                bc.ValueFont = new Font("宋体", 20);
                Bitmap a = bc.GetCodeImage(Callbackinfo.out_trade_no, type);
            
            // Any exception thrown while drawing the logo is swallowed, so the header text still
            // prints without it.
            try
            {
                if (Callbackinfo.type == "alipay_se" || Callbackinfo.type == "alipay_hs")
                {
                    e.Graphics.DrawImage(Resource.alipay_print, imgRect);
                }
                else if (Callbackinfo.type == "weixin_se" || Callbackinfo.type == "weixin_hs")
                {
                    e.Graphics.DrawImage(Resource.weixin_print, imgRect);
                }
            }
            catch
            {

            }
            // Header lines at x 180 advance 16 each; the separator after them ends at y 64, just
            // below the logo box.
            e.Graphics.DrawString("版本号：2.0.0.0", PrintFont, PrintColor, SetXY(180));
            e.Graphics.DrawString("商店号：" + staticVariable.license.store, PrintFont, PrintColor, SetXY(180));
            e.Graphics.DrawString("收银员：" , PrintFont, PrintColor, SetXY(180));
            // Leaves topnum at 64, the starting row for the caller's amount block.
            e.Graphics.DrawString("---------------------------------------------------", PrintFont, PrintColor, SetXY(9));
        }

        //下方
        void BottomPrint(object sender, PrintPageEventArgs e)
        {
            // Builds a barcode of out_trade_no, the same number printed as text just above it.
            BarCode.Code128 bc = new BarCode.Code128();
            BarCode.Code128.Encode type = new BarCode.Code128.Encode();
            type = BarCode.Code128.Encode.Code128A;

            bc.ValueFont = new Font("宋体", 20);
            Bitmap a = bc.GetCodeImage(Callbackinfo.out_trade_no, type);
            // The order-number line advances the cursor 16; the barcode below is placed relative
            // to this row.
            e.Graphics.DrawString("支付订单号：" + Callbackinfo.out_trade_no, PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2), center());
            // The barcode spans topnum+20 to topnum+55 without moving the cursor; the next line
            // jumps 65 to clear it.
            Rectangle imgRect = new Rectangle(9, topnum+20, 264, 35);
            // The barcode bitmap is stretched to 264 by 35, whatever size the generator produced.
            e.Graphics.DrawImage(a, imgRect);
            // 22+25+18 = 65 moves past the barcode. Example: order line at y 200, barcode at
            // 220–255, store name at 265.
            e.Graphics.DrawString("商家名称：" + staticVariable.license.store_name, PrintFont, PrintColor, SetXY( 9, 22+25+18));
            e.Graphics.DrawString("电话：" + staticVariable.license.store_tel, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("商家地址：" + staticVariable.license.store_address, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("终端编号：" + staticVariable.license.cashier, PrintFont, PrintColor, SetXY(9));
            e.Graphics.DrawString("订单时间：" + System.DateTime.Now.ToString(), PrintFont, PrintColor, SetXY(9));
            // Drawn at topnum+30 without moving the cursor, so the label falls 5 units inside the
            // box drawn next at topnum+25.
            e.Graphics.DrawString("用户签名区域：", PrintFont, PrintColor, new Point(15, topnum+30));
            // The box starts 25 below the last line and is 60 high, with a margin of 9 on each
            // side of the page.
            e.Graphics.DrawRectangle(new Pen(Brushes.Black), 9, topnum+=25, e.PageBounds.Width-18, 60);
            // The 70 step clears the 60-high box and leaves 10 units before the centered footer
            // lines.
            e.Graphics.DrawString("www.pos-vendor.example", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2,70), center());
            e.Graphics.DrawString("超级支付软件由示例软件开发出品", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2), center());
            e.Graphics.DrawString("联系电话：400 000 0000", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2), center());
            e.Graphics.DrawString(".", PrintFont, PrintColor, SetXY(e.PageBounds.Width / 2), center());
        }

        //弹出预览
        void view()
        {
            // Shows the document in a preview window instead of printing it.
            PrintPreviewDialog ppvw = new PrintPreviewDialog();
            ppvw.Document = docToPrint;
            // Errors raised while showing the preview appear in a message box instead of
            // propagating.
            try
            {
                DialogResult result = ppvw.ShowDialog();
            }
            catch (Exception w)
            {
                MessageBox.Show(w.Message, "打印出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //打印小票
        #region you_打印
        void Print_order(object sender, PrintPageEventArgs e)
        {
            // Reads the order number once and passes it to each section, which query the database
            // by it.
            string tempOrderSn = Callbackinfo.order_sn;

            // Shop layout order: store header, goods list, payments, totals with barcode; each
            // section continues from the cursor the previous one left.
            TopPrint_Order_market(sender, e);
            MPrint_Order_BuyList(tempOrderSn, sender, e);
            MPrint_Order_PayList(sender, e);
            BottomPrint_Order(tempOrderSn, sender, e);
            // Resets the cursor after the page so a later print starts from the top.
            topnum = 0;
        }
        /// <summary>
        /// Shop receipt header: store name, address and phone, centered.
        /// </summary>
        void TopPrint_Order_market(object sender, PrintPageEventArgs e)
        {
            // This rectangle is never drawn.
            Rectangle imgRect = new Rectangle(0, 0, 284, 53);

            // Starts at 65, so the first line lands at y 80 and the top of the page stays blank.
            topnum = 65;

            // Each line advances 15 before drawing; three lines leave topnum at 110.
            e.Graphics.DrawString("店名: " + staticVariable.license.store_name, PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
            e.Graphics.DrawString("地址：" + staticVariable.license.store_address, PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
            e.Graphics.DrawString("电话: " + staticVariable.license.store_tel, PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
        }
        /// <summary>
        /// Goods section of the shop receipt; needs the order to exist, because print_data returns
        /// null when no order matches and detail.Length is then read.
        /// </summary>
        void MPrint_Order_BuyList(string tempOrderSn, object sender, PrintPageEventArgs e)//打印销货清单主体
        {
            // Type 2 means no category filter, so every line of the order is listed.
            Goods_List.Goods[] detail = print_data(tempOrderSn, 2);
            // Two header rows follow: name and spec, then barcode, unit price, quantity, original
            // price and subtotal, at the same x positions the item rows use.
            e.Graphics.DrawString("------------------------销售------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
            e.Graphics.DrawString("商品品名", PrintFont, Brushes.Black, new Point(9, topnum += 15));
            e.Graphics.DrawString("规格", PrintFont, Brushes.Black, new Point(198, topnum));

            // Steps to the second header row; the first header row shares one y for name and spec.
            topnum += 15;
            e.Graphics.DrawString("条形码", PrintFont, Brushes.Black, new Point(9, topnum));
            e.Graphics.DrawString("单价", PrintFont, Brushes.Black, new Point(110, topnum));
            e.Graphics.DrawString("数量", PrintFont, Brushes.Black, new Point(158, topnum));
            e.Graphics.DrawString("原价", PrintFont, Brushes.Black, new Point(198, topnum));
            e.Graphics.DrawString("小计", PrintFont, Brushes.Black, new Point(275, topnum), far());
            topnum += 15;
            e.Graphics.DrawString("----------------------销售明细----------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());

            topnum += 15;
            // Each item uses two rows: 15 units after the first and 20 after the second, so n
            // items take 35·n units.
            for (int i = 0; i < detail.Length; i++)
            {
                // One-based index at x 9; the name starts at x 21, to its right.
                e.Graphics.DrawString((i + 1).ToString(), PrintFont, Brushes.Black, new Point(9, topnum));
                e.Graphics.DrawString(detail[i].Name, PrintFont, Brushes.Black, new Point(21, topnum));
                e.Graphics.DrawString(detail[i].Specs, PrintFont, Brushes.Black, new Point(195, topnum), center());

                // Second row: barcode, then price, quantity and store price centered on their
                // columns, and the subtotal right-aligned at x 275.
                topnum += 15;
                e.Graphics.DrawString(detail[i].Barcode, PrintFont, Brushes.Black, new Point(21, topnum));
                e.Graphics.DrawString(detail[i].Price.ToString("N2"), PrintFont, Brushes.Black, new Point(125, topnum), center());
                e.Graphics.DrawString(detail[i].Num.ToString(), PrintFont, Brushes.Black, new Point(158, topnum), center());
                e.Graphics.DrawString(detail[i].Store_Price.ToString(), PrintFont, Brushes.Black, new Point(195, topnum), center());
                e.Graphics.DrawString(detail[i].Total.ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum), far());
                // The extra 5 units keep consecutive items apart.
                topnum += 20;
            }
        }
        void MPrint_Order_PayList(object sender, PrintPageEventArgs e)
        {
            // Payment list used by both receipt layouts; it reads the in-memory
            // GlovalVariable.BuyPay, not the database, so it shows the payments currently held in
            // memory.
            e.Graphics.DrawString("----------------------支付明细----------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            topnum += 18;
            //解析支付记录
            foreach (BuyMoneyList m in GlovalVariable.BuyPay.transaction_list)
            {
                // Logo box at the current row; it is replaced below by one sized from the chosen
                // image.
                Rectangle imgRect = new Rectangle(9, topnum, 98, 30);
                // Logos are drawn at one fifth of their pixel size. Example: a 490×150 image is
                // drawn as 98×30.
                int div = 5;
                Image img = Resource.alipay_print;
                // PublicEvevt.GetPay_Type maps the payment's type name to a numeric code that
                // picks the logo; codes not listed keep the Alipay logo.
                switch (PublicEvevt.GetPay_Type(m.typename))
                {
                    case 1:
                        //支付宝
                        img = Resource.alipay_print;
                        break;
                    case 2:
                        //微信
                        img = Resource.weixin_print;
                        break;
                    case 3:
                        //银联钱包支付宝
                        img = Resource.zhongan_print;
                        break;
                    case 7:
                        //现金
                        img = Resource.cash_print;
                        break;
                    case 6:
                    case 8:
                        //银联
                        img = Resource.bank_card_print;
                        break;
                    case 14:
                        img = Resource.nosigncard_print;
                        break;
                    case 23:
                        img = Resource.jingdong_print;
                        break;
                    case 24:
                        img = Resource.kuaiqian_print;
                        break;
                    default:
                        break;
                }
                // Codes 1, 2, 3, 6 and 8 print the full block: logo, amount, buyer account, refund
                // code and a signature box.
                if (PublicEvevt.GetPay_Type(m.typename) == 1 || PublicEvevt.GetPay_Type(m.typename) == 2 || PublicEvevt.GetPay_Type(m.typename) == 3 || PublicEvevt.GetPay_Type(m.typename) == 6 || PublicEvevt.GetPay_Type(m.typename) == 8)
                {
                    // Draws the logo at one fifth scale, then steps 20 to the first text row under
                    // it.
                    imgRect = new Rectangle(9, topnum, img.Width/div, img.Height/div); e.Graphics.DrawImage(img, imgRect);
                    topnum += 20;
                    e.Graphics.DrawString("支付金额：", PrintFont, PrintColor, new Point(9, topnum += 16));
                    // Drawn 2 units higher and right-aligned at x 275 so the amount shares the
                    // label's row.
                    e.Graphics.DrawString(m.money.ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum-2), far());
                    e.Graphics.DrawString("买家账号：" + m.account, PrintFont, PrintColor, new Point(9, topnum += 16));
                    e.Graphics.DrawString("退款码：" + m.out_trade_no, PrintFont, PrintColor, new Point(9, topnum += 16));
                    e.Graphics.DrawString("用户签名区域：", PrintFont, PrintColor, new Point(15, topnum + 30));
                    // Box starts 25 below the refund line and is 60 high; the label above it was
                    // placed at topnum+30, 5 units inside its top.
                    e.Graphics.DrawRectangle(new Pen(Brushes.Black), 9, topnum += 25, e.PageBounds.Width - 18, 60);
                    // Moves past the box. Each full block uses 20+16+16+16+25+60 = 153 units.
                    topnum += 60;
                }
                else if (PublicEvevt.GetPay_Type(m.typename) == 7 || PublicEvevt.GetPay_Type(m.typename) == 14)
                {
                    // Codes 7 and 14 print a shorter block with amount and refund code but no
                    // account or signature box.
                    imgRect = new Rectangle(9, topnum, img.Width / div, img.Height / div); e.Graphics.DrawImage(img, imgRect);
                    topnum += 20;
                    e.Graphics.DrawString("支付金额：", PrintFont, PrintColor, new Point(9, topnum += 16));
                    e.Graphics.DrawString(m.money.ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum - 2), far());
                    e.Graphics.DrawString("退款码：" + m.out_trade_no, PrintFont, PrintColor, new Point(9, topnum += 16));
                    // Each short block uses 20+16+16+20 = 72 units.
                    topnum += 20;
                }
            }
        }
        /// <summary>
        /// Totals and closing section of the shop receipt, ending with a barcode of the order
        /// number.
        /// </summary>
        void BottomPrint_Order(string tempOrderSn, object sender, PrintPageEventArgs e)
        {
            // Reads the full goods list again to compute totals, with one more database round
            // trip.
            Goods_List.Goods[] detail = print_data(tempOrderSn, 2);

            // Barcode of the order number with a 40-point value font, drawn between the separator
            // and the order-number text.
            BarCode.Code128 bc = new BarCode.Code128();
            BarCode.Code128.Encode type = new BarCode.Code128.Encode();
            type = BarCode.Code128.Encode.Code128A;

            bc.ValueFont = new Font("宋体", 40);
            Bitmap a = bc.GetCodeImage(tempOrderSn, type);

            // Drawn at the cursor the payment list left, without moving it first.
            e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            // The original-price line appears only when the sum of store_price × quantity differs
            // from the sum of line totals.
            if (Goods_List.total_yuanjia(detail) != Goods_List.total_real(detail))
            {
                topnum += 18;
                e.Graphics.DrawString("原价：", PrintFont, Brushes.Black, new Point(9, topnum));
                e.Graphics.DrawString(Goods_List.total_yuanjia(detail).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum-2), far());
            }
            // The same condition gates the discount line, so the original-price and discount lines
            // always appear together.
            if (Goods_List.total_real(detail) != Goods_List.total_yuanjia(detail))
            {
                topnum += 18;
                e.Graphics.DrawString("优惠金额：", PrintFont, Brushes.Black, new Point(9, topnum));
                // Printed as actual minus original, so a discount shows negative. Example:
                // original 100.00, actual 90.00 prints -10.00.
                e.Graphics.DrawString((Goods_List.total_real(detail) - Goods_List.total_yuanjia(detail)).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum-2), far());
            }
            topnum += 18;
            e.Graphics.DrawString("应付总金额：", PrintFont, Brushes.Black, new Point(9, topnum));
            e.Graphics.DrawString(Goods_List.total_real(detail).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum-2), far());

            topnum += 18;
            e.Graphics.DrawString("实收金额：", PrintFont, Brushes.Black, new Point(9, topnum));
            // The received amount comes from BuyPay.buy_money, not from the goods rows.
            e.Graphics.DrawString(GlovalVariable.BuyPay.buy_money.ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum-2), far());

            // The change line appears only when the received and due amounts differ. Example:
            // 100.00 received on 86.50 due prints 13.50.
            if (GlovalVariable.BuyPay.buy_money != GlovalVariable.BuyPay.total_money)
            {
                topnum += 18;
                e.Graphics.DrawString("找零：", PrintFont, Brushes.Black, new Point(9, topnum));
                // Overpayment prints positive; an underpayment would print negative.
                e.Graphics.DrawString((GlovalVariable.BuyPay.buy_money - GlovalVariable.BuyPay.total_money).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum-2), far());
            }
            topnum += 20;
            e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            topnum += 20;
            e.Graphics.DrawString("收银员：", PrintFont, Brushes.Black, new Point(9, topnum));
            e.Graphics.DrawString("终端号：" + staticVariable.license.cashier, PrintFont, Brushes.Black, new Point(275, topnum), far());
            topnum += 18;
            // Barcode at topnum+15 to topnum+50, between the separator at topnum and the order
            // number at topnum+60.
            Rectangle imgRect = new Rectangle(20, topnum + 15, 244, 35);
            e.Graphics.DrawImage(a, imgRect);
            // The separator shares the barcode's base row; neither moves the cursor.
            e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            // Placed 60 below, under the barcode, without moving the cursor.
            e.Graphics.DrawString("流水单号：" + tempOrderSn, PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum+60), center());
            // Jumps 78 to clear the barcode and the order-number line.
            topnum += 78;
            // "F" prints the full date and time pattern of the current culture, taken from the
            // clock at print time.
            e.Graphics.DrawString("单号时间：" + System.DateTime.Now.ToString("F"), PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            topnum += 18;
            e.Graphics.DrawString("凭小票30日内可换购发票", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            topnum += 18;
            e.Graphics.DrawString("加入会员更有优惠", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            topnum += 18;
            e.Graphics.DrawString("欢迎再次光临!", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
        }
        #endregion

        //厨打
        #region 厨打
        void Print_order_eat(object sender, PrintPageEventArgs e)
        {
            // Restaurant receipt sent to printer1: store header, order and table header, all
            // items, payments, totals.
            string tempOrderSn = Callbackinfo.order_sn;
            // TopPrint_Order_eat resets topnum to 0; the calls after it continue from its cursor.
            TopPrint_Order_eat(sender, e);
            TopPrint_Order_eat2(tempOrderSn, sender, e);
            MPrint_Order_BuyList_eat(tempOrderSn, 2, sender, e);
            MPrint_Order_PayList(sender, e);
            BottomPrint_Order_eat(tempOrderSn, sender, e);
            // Resets the cursor so the next print starts from the top.
            topnum = 0;
        }
        /// <summary>
        /// Kitchen slip for printer2: order header and category 0 items only, with no store header
        /// or totals.
        /// </summary>
        void Print_order_eat_Pending0(object sender, PrintPageEventArgs e)
        {
            // The slip starts at the cursor the caller left; SearchPrint sets it to 0 after
            // printer1.
            string tempOrderSn = Callbackinfo.order_sn;
            TopPrint_Order_eat2(tempOrderSn, sender, e);
            // Filter 0 keeps only lines whose goods have parent_num 0.
            MPrint_Order_BuyList_eat(tempOrderSn, 0, sender, e);
            
            // Resets the cursor for whatever prints next.
            topnum = 0;
        }
        /// <summary>
        /// Kitchen slip for printer3: same as Pending0 but for category 1 items.
        /// </summary>
        void Print_order_eat_Pending1(object sender, PrintPageEventArgs e)
        {
            string tempOrderSn = Callbackinfo.order_sn;
            TopPrint_Order_eat2(tempOrderSn, sender, e);
            MPrint_Order_BuyList_eat(tempOrderSn, 1, sender, e);
            
            topnum = 0;
        }
        /// <summary>
        /// Restaurant store header: name, address and phone, centered, 15 units apart.
        /// </summary>
        void TopPrint_Order_eat(object sender, PrintPageEventArgs e)
        {
            // Starting at 0 puts the first line at y 15.
            topnum = 0;
            // A missing name or address prints as empty text; each line creates its own 8-point
            // font.
            e.Graphics.DrawString(staticVariable.license.store_name??"", new Font("Microsoft JhengHei", 8), Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
            e.Graphics.DrawString(staticVariable.license.store_address??"", new Font("Microsoft JhengHei", 8), Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
            e.Graphics.DrawString("电话: " + staticVariable.license.store_tel, new Font("Microsoft JhengHei", 8), Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
        }
        /// <summary>
        /// Order header shared by the restaurant receipt and kitchen slips; it needs a row in
        /// cashier_orders for the order, because Rows[0] is read without a count check.
        /// </summary>
        void TopPrint_Order_eat2(string tempOrderSn, object sender, PrintPageEventArgs e)
        {
            // count_id of the order is printed in large type beside the sequence-number label.
            FeedBack<DataTable> data= GlovalVariable.superclass.SelectMySQL("select count_id from cashier_orders where order_sn='" + SqlText(tempOrderSn) + "'");
            // Looks up a cashier_category row whose keywords equal the order number; its cat_name
            // and category_img fill the table and guest-count fields.
            FeedBack<DataTable> data2 = GlovalVariable.superclass.SelectMySQL("select cat_name,category_img from cashier_category where keywords='"+ SqlText(tempOrderSn) + "'");
            // The order number and the table label share one row.
            e.Graphics.DrawString("单号：" + tempOrderSn, new Font("宋体", 8), Brushes.Black, new Point(9, topnum += 15));
            e.Graphics.DrawString("桌号：", new Font("宋体", 8), Brushes.Black, new Point(180, topnum));
            // Without a matching category row, the table field stays blank.
            if (data2.result.Rows.Count > 0)
            {
                // The 16-point value is lifted 10 units so it sits level with the 8-point label.
                e.Graphics.DrawString(data2.result.Rows[0]["cat_name"].ToString(), new Font("Microsoft YaHei", 16), Brushes.Black, new Point(210, topnum-10));
            }
            // The 30-unit step leaves room for the 16-point table value.
            topnum += 30;
            e.Graphics.DrawString("时间："+System.DateTime.Now.ToString(), new Font("宋体", 8), Brushes.Black, new Point(9,  topnum));
            if (data2.result.Rows.Count > 0)
            {
                // category_img is printed followed by a fixed suffix after the guest-count label.
                e.Graphics.DrawString("人数：" + data2.result.Rows[0]["category_img"].ToString()+"人", new Font("宋体", 8), Brushes.Black, new Point(148, topnum));
            }
            // Label right-aligned at x 248; the large value ends at x 270.
            e.Graphics.DrawString("序号：" , new Font("宋体", 8), Brushes.Black, new Point(248 , topnum), far());
            // Throws when the order has no row in cashier_orders.
            e.Graphics.DrawString(data.result.Rows[0]["count_id"].ToString(), new Font("Microsoft YaHei", 16), Brushes.Black, new Point(270 , topnum-10), far());
        }


        /// <summary>
        /// Item list for the restaurant receipt and kitchen slips; food_printtype 0 or 1 restricts
        /// it to one category and 2 lists every line.
        /// </summary>
        void MPrint_Order_BuyList_eat(string tempOrderSn, int food_printtype, object sender, PrintPageEventArgs e)//打印销货清单主体
        {
            // Returns null when the order number matches no order; the loop below then reads
            // detail.Length.
            Goods_List.Goods[] detail = print_data(tempOrderSn, food_printtype);

            // The header advances 15, then 15 more before the first item.
            e.Graphics.DrawString("----------------------销售明细----------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum += 15), center());
            topnum += 15;
            // Each item takes 30 units, plus 15 for a separator before the next item. Example: 3
            // items take 3×30 + 2×15 = 120 units.
            for (int i = 0; i < detail.Length; i++)
            {
                // Item rows use the 16-point font so kitchen staff can read them.
                e.Graphics.DrawString((i + 1).ToString(), PrintFont2, Brushes.Black, new Point(9, topnum));
                e.Graphics.DrawString(detail[i].Name, PrintFont2, Brushes.Black, new Point(21, topnum));
                // Quantity drawn 10 units lower, centered on x 158.
                e.Graphics.DrawString(detail[i].Num.ToString(), PrintFont2, Brushes.Black, new Point(158, topnum+10), center());
                e.Graphics.DrawString(detail[i].Total.ToString("N2"), PrintFont2, Brushes.Black, new Point(275, topnum), far());
                // Moves past the 16-point row.
                topnum += 30;
                // No separator after the last item; the section that follows draws its own.
                if (i != detail.Length - 1)
                {
                    e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
                    topnum += 15;
                }
                
            }
        }
        /// <summary>
        /// Totals for the restaurant receipt; same rules and arithmetic as BottomPrint_Order, with
        /// a fixed cashier name and no closing lines after the order number.
        /// </summary>
        void BottomPrint_Order_eat(string tempOrderSn, object sender, PrintPageEventArgs e)
        {
            // Reads the full goods list (type 2) to compute totals.
            Goods_List.Goods[] detail = print_data(tempOrderSn, 2);

            BarCode.Code128 bc = new BarCode.Code128();
            BarCode.Code128.Encode type = new BarCode.Code128.Encode();
            type = BarCode.Code128.Encode.Code128A;

            bc.ValueFont = new Font("宋体", 40);
            Bitmap a = bc.GetCodeImage(tempOrderSn, type);

            // Drawn at the cursor the payment list left.
            e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            if (Goods_List.total_yuanjia(detail) != Goods_List.total_real(detail))
            {
                topnum += 18;
                e.Graphics.DrawString("原价：", PrintFont, Brushes.Black, new Point(9, topnum));
                e.Graphics.DrawString(Goods_List.total_yuanjia(detail).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum - 2), far());
            }
            if (Goods_List.total_real(detail) != Goods_List.total_yuanjia(detail))
            {
                topnum += 18;
                e.Graphics.DrawString("优惠金额：", PrintFont, Brushes.Black, new Point(9, topnum));
                e.Graphics.DrawString((Goods_List.total_real(detail) - Goods_List.total_yuanjia(detail)).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum - 2), far());
            }
            topnum += 18;
            e.Graphics.DrawString("应付总金额：", PrintFont, Brushes.Black, new Point(9, topnum));
            e.Graphics.DrawString(Goods_List.total_real(detail).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum - 2), far());

            topnum += 18;
            e.Graphics.DrawString("实收金额：", PrintFont, Brushes.Black, new Point(9, topnum));
            e.Graphics.DrawString(GlovalVariable.BuyPay.buy_money.ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum - 2), far());

            // Prints the change line only when the received amount differs from the due amount.
            if (GlovalVariable.BuyPay.buy_money != GlovalVariable.BuyPay.total_money)
            {
                topnum += 18;
                e.Graphics.DrawString("找零：", PrintFont, Brushes.Black, new Point(9, topnum));
                e.Graphics.DrawString((GlovalVariable.BuyPay.buy_money - GlovalVariable.BuyPay.total_money).ToString("N2"), PrintFont, Brushes.Black, new Point(275, topnum - 2), far());
            }
            topnum += 20;
            e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            topnum += 20;
            // The cashier name is fixed text, not a value from the license.
            e.Graphics.DrawString("收银员："+ "默认收银员", PrintFont, Brushes.Black, new Point(9, topnum));
            // Prints license.cashier, right-aligned at x 275.
            e.Graphics.DrawString("商店号：" + staticVariable.license.cashier, PrintFont, Brushes.Black, new Point(275, topnum), far());

            topnum += 18;
            // Same placement as the shop receipt: barcode at topnum+15 and order number at
            // topnum+60, with the cursor left at the separator row.
            Rectangle imgRect = new Rectangle(20, topnum + 15, 244, 35);
            e.Graphics.DrawImage(a, imgRect);//流水单号下方的条形码部分
            e.Graphics.DrawString("------------------------------------------------------", PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum), center());
            e.Graphics.DrawString("流水单号：" + tempOrderSn, PrintFont, Brushes.Black, new Point(e.PageBounds.Width / 2, topnum + 60), center());
        }
        #endregion

        //打印数据
        #region 数据
        public class Goods_List
        {
            /// <summary>
            /// Filled by print_data; stays null when no order matches.
            /// </summary>
            public Goods[] Goodslist;//货物名称   规格   多少数量   单价   优惠价格

            /// <summary>
            /// One order line as read from cashier_order_detail.
            /// </summary>
            public struct Goods
            {
                public string Barcode;
                public string Name;
                public string Specs;
                public float Num;
                public decimal Price;
                public decimal Store_Price;
                public decimal Total;
            }

            /// <summary>
            /// Sums the Total of each line; a null array gives 0.
            /// </summary>
            public static decimal total_real(Goods[] detail)//实际收款，成交金额
            {
                // Decimal keeps money sums exact, without float rounding.
                decimal a = 0;
                // A null array (no matching order) sums to 0.
                if (detail != null)
                {
                    for (int i = 0; i < detail.Length; i++)
                    {
                        a += detail[i].Total;
                    }
                }
                return a;
            }
            /// <summary>
            /// Original amount: sum of store_price × quantity; a null array gives 0.
            /// </summary>
            public static decimal total_yuanjia(Goods[] detail)
            {
                decimal a = 0;
                if (detail != null)
                {
                    for (int i = 0; i < detail.Length; i++)
                    {
                        // Num is a float and goes through Convert.ToDecimal, which keeps about 7
                        // significant digits. Example: store price 12.50 × quantity 3 adds 37.50.
                        a += detail[i].Store_Price * Convert.ToDecimal(detail[i].Num);//门店售价*商品数量
                    }
                }
                return a;
            }
        }
        //打印小票用的数据处理方法
        private Goods_List.Goods[] print_data(string ordernum, int food_printtype)
        {
            // First resolves the order number to its id in cashier_orders; the detail rows are
            // keyed by that id.
            FeedBack<DataTable> data1 = GlovalVariable.superclass.SelectMySQL("select id from cashier_orders where order_sn='" + SqlText(ordernum) + "'");
            // The holder's Goodslist starts null, which is what is returned when the order is
            // missing.
            Goods_List key = new Goods_List();
            // When no order matches, no detail query runs and null is returned.
            if (data1.result.Rows.Count != 0)
            {
                // Type 0 or 1 filters on the goods' parent_num; any other value, such as 2, lists
                // every line.
                string where = "";
                // The filter value is always 0 or 1 here, appended as a quoted literal.
                if (food_printtype == 0 || food_printtype == 1)
                    where = "and parent_num='" + food_printtype + "'";
                else
                    where = "";
                // LEFT JOIN keeps detail lines with no matching goods row; their parent_num is
                // NULL, so they appear only in the unfiltered list.
                FeedBack<DataTable> data = GlovalVariable.superclass.SelectMySQL("   select cd.*,cg.parent_num from cashier_order_detail cd LEFT JOIN cashier_goods cg ON cd.barcode = cg.barcode where cd.main_id='" +
                    data1.result.Rows[0]["id"].ToString() + "' " + where + "");
                // Records whether the filtered query found any lines.
                spil_print = (data.result.Rows.Count > 0);
                // Array sized to the row count; zero rows give an empty array, not null.
                key.Goodslist = new Goods_List.Goods[data.result.Rows.Count];
                // Goods is a struct, but indexing into the array assigns the element in place, so
                // each field set below is kept.
                for (int i = 0; i < data.result.Rows.Count; i++)
                {
                    // Columns are read by name; a missing column throws.
                    key.Goodslist[i].Barcode = data.result.Rows[i]["barcode"].ToString();
                    key.Goodslist[i].Name = data.result.Rows[i]["goods_cn_name"].ToString();
                    key.Goodslist[i].Price = Convert.ToDecimal(data.result.Rows[i]["price"]);
                    key.Goodslist[i].Specs = data.result.Rows[i]["specs"].ToString();
                    // Convert.ToSingle and Convert.ToDecimal throw on a database NULL in amount,
                    // price, store_price or total_price.
                    key.Goodslist[i].Num = Convert.ToSingle(data.result.Rows[i]["amount"]);
                    key.Goodslist[i].Store_Price = Convert.ToDecimal(data.result.Rows[i]["store_price"]);
                    key.Goodslist[i].Total = Convert.ToDecimal(data.result.Rows[i]["total_price"]);

                }
            }
            // Null for an unknown order, otherwise one element per detail line.
            return key.Goodslist;
        }
        /// <summary>
        /// Answers whether the order has any lines in the given category; SearchPrint uses it to
        /// skip empty kitchen slips.
        /// </summary>
        private bool isprint_foodtype(string ordernum, int food_printtype)
        {
            // Needs the order to exist: Rows[0] below is read without checking the count.
            FeedBack<DataTable> data1 = GlovalVariable.superclass.SelectMySQL("select id from cashier_orders where order_sn='" + SqlText(ordernum) + "'");
            string where = "";
            // Same filter as print_data: 0 or 1 selects a category and other values select all
            // lines.
            if (food_printtype == 0 || food_printtype == 1)
                where = "and parent_num='" + food_printtype + "'";
            else
                where = "";
            // Same joined query as print_data, run only to count the matching rows.
            FeedBack<DataTable> data = GlovalVariable.superclass.SelectMySQL("   select cd.*,cg.parent_num from cashier_order_detail cd LEFT JOIN cashier_goods cg ON cd.barcode = cg.barcode where cd.main_id='" +
                data1.result.Rows[0]["id"].ToString() + "' " + where + "");
            // Stores the result in spil_print as well as returning it.
            spil_print = (data.result.Rows.Count > 0);
            return spil_print;
        }

        //支付set数据
        public class PayAnyWay
        {
            /// <summary>
            /// Filled by printPaydata; stays null when no order matches.
            /// </summary>
            public Way[] PaymentDetails;

            /// <summary>
            /// One payment record from cashier_transaction_records.
            /// </summary>
            public struct Way
            {
                public string OrderID;
                /// <summary>
                /// The inline note lists the codes 1, 2 and 14.
                /// </summary>
                public int pay_type;//支付类型 1支付宝 2微信 14上海银联惠付
                /// <summary>
                /// Stored as an int read from the pay_style column.
                /// </summary>
                public int pay_style;//支付方式 affirm确认支付 cancle取消交易 close申请关闭订单 query查询订单 reverse撤销订单 refund申请退款 refund_query查询退款 down_fct下载对账单
                public string appid;

                //订单查询，支付的回调才有的字段
                public string transaction_id;//微信订单号
                
                public decimal pay_Money;
                public string mch_id;
                public string device_info;
                public string trade_type;
                public string member_id;
            }
            //打印支付记录用的数据处理方法
            public static decimal total_real(Way[] detail)//实际收款，成交金额
            {
                // Sums pay_Money across all records; a null array gives 0.
                decimal a = 0;
                // A null array (no matching order) sums to 0.
                if (detail != null)
                {
                    for (int i = 0; i < detail.Length; i++)
                    {
                        a += detail[i].pay_Money;
                    }
                }
                return a;
            }
        }
        //打印支付记录用的数据处理方法
        private PayAnyWay.Way[] printPaydata(string ordernum)
        {
            // Checks that the order exists before reading its payment records.
            FeedBack<DataTable> data1 = GlovalVariable.superclass.SelectMySQL("select id from cashier_orders where order_sn='" + SqlText(ordernum) + "'");
            PayAnyWay key = new PayAnyWay();
            // For an unknown order no records are read and null is returned.
            if (data1.result.Rows.Count != 0)
            {
                // Reads only records with trade_type 0 for the order.
                FeedBack<DataTable> data = GlovalVariable.superclass.SelectMySQL("select * from cashier_transaction_records where order_sn='" + SqlText(ordernum) + "' and trade_type=0");
                // Zero matching records give an empty array, not null.
                key.PaymentDetails = new PayAnyWay.Way[data.result.Rows.Count];
                for (int i = 0; i < data.result.Rows.Count; i++)
                {
                    // Each record takes the requested order number; the other fields come from the
                    // row, and NULL in pay_type, pay_style or pay_money makes Convert throw.
                    key.PaymentDetails[i].OrderID = ordernum;
                    key.PaymentDetails[i].pay_type = Convert.ToInt32(data.result.Rows[i]["pay_type"]);
                    key.PaymentDetails[i].pay_style = Convert.ToInt32(data.result.Rows[i]["pay_style"]);
                    key.PaymentDetails[i].appid = data.result.Rows[i]["appid"].ToString();
                    key.PaymentDetails[i].transaction_id = data.result.Rows[i]["transaction_id"].ToString();
                    key.PaymentDetails[i].mch_id = data.result.Rows[i]["mch_id"].ToString();
                    key.PaymentDetails[i].device_info = data.result.Rows[i]["device_info"].ToString();
                    key.PaymentDetails[i].pay_Money = Convert.ToDecimal(data.result.Rows[i]["pay_money"]);
                    key.PaymentDetails[i].trade_type = data.result.Rows[i]["trade_type"].ToString();
                    key.PaymentDetails[i].member_id = data.result.Rows[i]["member_id"].ToString();
                }
            }
            // Null for an unknown order, otherwise one element per record.
            return key.PaymentDetails;
        }
        #endregion

    }
}
