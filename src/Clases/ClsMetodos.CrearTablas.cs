/*
 * Assembles one large multi-line text from numbered entries of StringResources.Strings and hands
 * it, with a SQL Server connection, to setQuery, reporting the outcome through the shared fields
 * mensajeError and estatusError. CREATE_TABLES first calls SELECT_AccesoA, then requires non-blank
 * servidor, usuario and password before opening a connection through SELECT_ConexionSQL. The text
 * is built in the shared query field in a fixed order of blocks, each closed by the same run of
 * recurring entries and most followed by an empty line. The method returns estatusError, so true
 * means a failure was recorded and false means none was.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Generar_XML_de_Nomina.Clases
{
    public partial class ClsMetodos
    {
        /// <summary>
        /// Returns true when an error was recorded and false otherwise, so callers must read it the
        /// opposite way to a success flag. On the false path mensajeError is never assigned, so it
        /// keeps whatever an earlier call left there; read it only when the result is true. The
        /// false result also covers the case where the connection is not open and nothing is sent.
        /// </summary>
        public bool CREATE_TABLES()
        {
            // The query field is shared with other members of the partial class, so it is emptied
            // first; without this, text left from an earlier build would be prefixed to this
            // batch.
            query.Clear();

            // Replaces whatever the con field held before with a new unopened connection, so on
            // the blank-credential path con does not point at a connection from an earlier call.
            con = new SqlConnection();

            // Cleared up front so that only failures from this call set it; every later path
            // either leaves it false or sets it true together with mensajeError.
            estatusError = false;
            // Everything from reading settings through sending the text runs inside one try, so an
            // exception from SELECT_AccesoA, SELECT_ConexionSQL, a resource lookup or setQuery
            // ends the method with its message in mensajeError instead of propagating to the
            // caller.
            try
            {
                // Runs before the credential test below; servidor, usuario, password and
                // base_datos are read only after it returns.
                SELECT_AccesoA();

                // Each of the three values must contain at least one non-whitespace character; for
                // example a password of three spaces trims to length 0 and takes the else branch.
                // base_datos is not tested and may be blank. A null value makes Trim throw
                // NullReferenceException, which the catch turns into an error result rather than
                // the else branch.
                if (servidor.Trim().Length > 0 && usuario.Trim().Length > 0 && password.Trim().Length > 0)
                {

                    // Arguments go in the order password, usuario, base_datos, servidor, which
                    // differs from the order the values are tested above; keep it matched to the
                    // parameter order of SELECT_ConexionSQL when editing.
                    con = SELECT_ConexionSQL(password, usuario, base_datos, servidor);

                    // Text is built and sent only for a non-null connection in the Open state. If
                    // this test fails, no text is sent, no message is set and estatusError stays
                    // false, so the method reports no error.
                    if (con != null && con.State == ConnectionState.Open)
                    {
                        // First block. The blocks share one layout: a unique opening entry, then
                        // entry 21036, then a run of block-specific entries, then 21964, one more
                        // entry, 22046, a closing entry (22320 here) and 22356. Entries such as
                        // 21036, 21964, 22046 and 22356 are reused by index across blocks, so
                        // changing one of those resource strings changes every block that uses it
                        // at once.
                        query.AppendLine(StringResources.Strings.Get(20774));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(21054));
                        query.AppendLine(StringResources.Strings.Get(21158));
                        query.AppendLine(StringResources.Strings.Get(21282));
                        query.AppendLine(StringResources.Strings.Get(21354));
                        query.AppendLine(StringResources.Strings.Get(21440));
                        query.AppendLine(StringResources.Strings.Get(21522));
                        query.AppendLine(StringResources.Strings.Get(21594));
                        query.AppendLine(StringResources.Strings.Get(21678));
                        query.AppendLine(StringResources.Strings.Get(21766));
                        query.AppendLine(StringResources.Strings.Get(21824));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(21974));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        // An empty AppendLine adds a bare line break, separating this block from
                        // the next in the final text; most blocks end this way.
                        query.AppendLine("");

                        // Entries 22720, 22806 and 22878 after the block-specific first entry, and
                        // 23194 right after 21964, reappear in several later blocks, so this block
                        // is the template for a small family of similar ones.
                        query.AppendLine(StringResources.Strings.Get(22370));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(22624));
                        query.AppendLine(StringResources.Strings.Get(22720));
                        query.AppendLine(StringResources.Strings.Get(22806));
                        query.AppendLine(StringResources.Strings.Get(22878));
                        query.AppendLine(StringResources.Strings.Get(22966));
                        query.AppendLine(StringResources.Strings.Get(23062));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(23194));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Longer block, with twelve entries between 21036 and 21964. Entry 24288
                        // first appears here and recurs in many later blocks, usually followed by
                        // exactly one block-specific entry before 21964.
                        query.AppendLine(StringResources.Strings.Get(23228));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(23462));
                        query.AppendLine(StringResources.Strings.Get(23538));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(23722));
                        query.AppendLine(StringResources.Strings.Get(23800));
                        query.AppendLine(StringResources.Strings.Get(23886));
                        query.AppendLine(StringResources.Strings.Get(23974));
                        query.AppendLine(StringResources.Strings.Get(24048));
                        query.AppendLine(StringResources.Strings.Get(24132));
                        query.AppendLine(StringResources.Strings.Get(24216));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(24372));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(24484));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Closes with 25502 in place of 22320 before 22356; the blocks opened by
                        // entries 25584 and 36240 do the same, while every other block uses 22320.
                        query.AppendLine(StringResources.Strings.Get(24536));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(24790));
                        query.AppendLine(StringResources.Strings.Get(22720));
                        query.AppendLine(StringResources.Strings.Get(24886));
                        query.AppendLine(StringResources.Strings.Get(24976));
                        query.AppendLine(StringResources.Strings.Get(25042));
                        query.AppendLine(StringResources.Strings.Get(25114));
                        query.AppendLine(StringResources.Strings.Get(25200));
                        query.AppendLine(StringResources.Strings.Get(25290));
                        query.AppendLine(StringResources.Strings.Get(25376));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(23194));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(25502));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Same shape as the block opened by entry 22370: 22720, 22806 and 22878
                        // follow the block-specific first entry, and 21964, 23194, 22046 close the
                        // entry run; the specific entries and the 25502 closing are what differ.
                        query.AppendLine(StringResources.Strings.Get(25584));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(25840));
                        query.AppendLine(StringResources.Strings.Get(22720));
                        query.AppendLine(StringResources.Strings.Get(22806));
                        query.AppendLine(StringResources.Strings.Get(22878));
                        query.AppendLine(StringResources.Strings.Get(25938));
                        query.AppendLine(StringResources.Strings.Get(26032));
                        query.AppendLine(StringResources.Strings.Get(26100));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(23194));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(25502));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Short block, with four entries between 21036 and 21964; 23722 also
                        // appears in the blocks opened by 23228 and 30430.
                        query.AppendLine(StringResources.Strings.Get(26234));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(26464));
                        query.AppendLine(StringResources.Strings.Get(22720));
                        query.AppendLine(StringResources.Strings.Get(23722));
                        query.AppendLine(StringResources.Strings.Get(26536));
                        query.AppendLine(StringResources.Strings.Get(26622));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(23194));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // From here on most blocks place 23642 third or fourth and carry 24288
                        // near their end, with one block-specific entry between it and 21964.
                        query.AppendLine(StringResources.Strings.Get(26730));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(26968));
                        query.AppendLine(StringResources.Strings.Get(27048));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(27156));
                        query.AppendLine(StringResources.Strings.Get(27242));
                        query.AppendLine(StringResources.Strings.Get(27342));
                        query.AppendLine(StringResources.Strings.Get(27440));
                        query.AppendLine(StringResources.Strings.Get(27522));
                        query.AppendLine(StringResources.Strings.Get(24216));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(27612));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(27728));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        query.AppendLine(StringResources.Strings.Get(27784));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(28012));
                        query.AppendLine(StringResources.Strings.Get(28082));
                        query.AppendLine(StringResources.Strings.Get(28180));
                        query.AppendLine(StringResources.Strings.Get(28276));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(28380));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(28482));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(28588));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        query.AppendLine(StringResources.Strings.Get(28634));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(28872));
                        query.AppendLine(StringResources.Strings.Get(28952));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(29060));
                        query.AppendLine(StringResources.Strings.Get(29154));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(29252));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(29368));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Entry 29850 appears here and again in the block opened by 32444; both
                        // blocks also place 23642 right after their second block-specific entry.
                        query.AppendLine(StringResources.Strings.Get(29424));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(29662));
                        query.AppendLine(StringResources.Strings.Get(29742));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(29850));
                        query.AppendLine(StringResources.Strings.Get(29950));
                        query.AppendLine(StringResources.Strings.Get(30012));
                        query.AppendLine(StringResources.Strings.Get(30102));
                        query.AppendLine(StringResources.Strings.Get(30176));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(30260));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(30374));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Holds both 23722 and 23642, then eight block-specific entries before
                        // 24288, making it one of the longer blocks.
                        query.AppendLine(StringResources.Strings.Get(30430));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(30658));
                        query.AppendLine(StringResources.Strings.Get(30728));
                        query.AppendLine(StringResources.Strings.Get(23722));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(30826));
                        query.AppendLine(StringResources.Strings.Get(30918));
                        query.AppendLine(StringResources.Strings.Get(30992));
                        query.AppendLine(StringResources.Strings.Get(31080));
                        query.AppendLine(StringResources.Strings.Get(31164));
                        query.AppendLine(StringResources.Strings.Get(31250));
                        query.AppendLine(StringResources.Strings.Get(31342));
                        query.AppendLine(StringResources.Strings.Get(31432));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(31520));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(31626));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Entries 32092, 27440 and 32188 are shared with other blocks: 27440 with
                        // the blocks opened by 26730 and 32444, 32188 with the block opened by
                        // 32444, and 32092 with the block opened by 38626.
                        query.AppendLine(StringResources.Strings.Get(31672));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(31908));
                        query.AppendLine(StringResources.Strings.Get(31986));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(32092));
                        query.AppendLine(StringResources.Strings.Get(27440));
                        query.AppendLine(StringResources.Strings.Get(32188));
                        query.AppendLine(StringResources.Strings.Get(24216));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(32276));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(32390));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Reuses entries from two earlier blocks, 29850 and the 27440, 32188 pair,
                        // so edits to those resource strings affect this block as well.
                        query.AppendLine(StringResources.Strings.Get(32444));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(32684));
                        query.AppendLine(StringResources.Strings.Get(32766));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(32876));
                        query.AppendLine(StringResources.Strings.Get(32958));
                        query.AppendLine(StringResources.Strings.Get(33072));
                        query.AppendLine(StringResources.Strings.Get(33186));
                        query.AppendLine(StringResources.Strings.Get(33268));
                        query.AppendLine(StringResources.Strings.Get(29850));
                        query.AppendLine(StringResources.Strings.Get(27440));
                        query.AppendLine(StringResources.Strings.Get(32188));
                        query.AppendLine(StringResources.Strings.Get(33348));
                        query.AppendLine(StringResources.Strings.Get(33434));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(33518));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(33636));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Largest block, with twenty-five entries between 21036 and 21964 and four
                        // entries after 24288 instead of the usual one.
                        query.AppendLine(StringResources.Strings.Get(33694));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(33926));
                        query.AppendLine(StringResources.Strings.Get(34000));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(34102));
                        query.AppendLine(StringResources.Strings.Get(34214));
                        query.AppendLine(StringResources.Strings.Get(34312));
                        query.AppendLine(StringResources.Strings.Get(34404));
                        query.AppendLine(StringResources.Strings.Get(34500));
                        query.AppendLine(StringResources.Strings.Get(34598));
                        query.AppendLine(StringResources.Strings.Get(34692));
                        query.AppendLine(StringResources.Strings.Get(34786));
                        query.AppendLine(StringResources.Strings.Get(34880));
                        query.AppendLine(StringResources.Strings.Get(34978));
                        query.AppendLine(StringResources.Strings.Get(35064));
                        query.AppendLine(StringResources.Strings.Get(35142));
                        query.AppendLine(StringResources.Strings.Get(35246));
                        query.AppendLine(StringResources.Strings.Get(35330));
                        query.AppendLine(StringResources.Strings.Get(35432));
                        query.AppendLine(StringResources.Strings.Get(35526));
                        query.AppendLine(StringResources.Strings.Get(35628));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(35722));
                        query.AppendLine(StringResources.Strings.Get(35860));
                        query.AppendLine(StringResources.Strings.Get(35974));
                        query.AppendLine(StringResources.Strings.Get(36080));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(36190));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Follows the layout of the blocks opened by 22370 and 25584, including
                        // the 25502 closing used by the latter.
                        query.AppendLine(StringResources.Strings.Get(36240));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(36482));
                        query.AppendLine(StringResources.Strings.Get(22720));
                        query.AppendLine(StringResources.Strings.Get(36566));
                        query.AppendLine(StringResources.Strings.Get(36652));
                        query.AppendLine(StringResources.Strings.Get(36730));
                        query.AppendLine(StringResources.Strings.Get(36800));
                        query.AppendLine(StringResources.Strings.Get(36870));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(23194));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(25502));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Differs from the others: after 24288 it goes straight to 22320 and
                        // 22356, with no 21964, following entry or 22046 in between.
                        query.AppendLine(StringResources.Strings.Get(36990));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(37252));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(37356));
                        query.AppendLine(StringResources.Strings.Get(37436));
                        query.AppendLine(StringResources.Strings.Get(37524));
                        query.AppendLine(StringResources.Strings.Get(37620));
                        query.AppendLine(StringResources.Strings.Get(37712));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        query.AppendLine(StringResources.Strings.Get(37808));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(38054));
                        query.AppendLine(StringResources.Strings.Get(38142));
                        query.AppendLine(StringResources.Strings.Get(38258));
                        query.AppendLine(StringResources.Strings.Get(38348));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(38438));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(38562));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));
                        query.AppendLine("");

                        // Last regular block. It ends at 22356 with no empty AppendLine after it,
                        // so the group that follows starts on the very next line of the text with
                        // no blank line between them.
                        query.AppendLine(StringResources.Strings.Get(38626));
                        query.AppendLine(StringResources.Strings.Get(21036));
                        query.AppendLine(StringResources.Strings.Get(38874));
                        query.AppendLine(StringResources.Strings.Get(38964));
                        query.AppendLine(StringResources.Strings.Get(32092));
                        query.AppendLine(StringResources.Strings.Get(23642));
                        query.AppendLine(StringResources.Strings.Get(39082));
                        query.AppendLine(StringResources.Strings.Get(24288));
                        query.AppendLine(StringResources.Strings.Get(39166));
                        query.AppendLine(StringResources.Strings.Get(21964));
                        query.AppendLine(StringResources.Strings.Get(39292));
                        query.AppendLine(StringResources.Strings.Get(22046));
                        query.AppendLine(StringResources.Strings.Get(22320));
                        query.AppendLine(StringResources.Strings.Get(22356));

                        // Final group with its own layout: it does not open with 21036 and does
                        // not use the closing run shared by the blocks above. Its fourteen entries
                        // are appended in order and end the text, so anything meant to be sent
                        // must be appended before setQuery runs.
                        query.AppendLine(StringResources.Strings.Get(39358));
                        query.AppendLine(StringResources.Strings.Get(39600));
                        query.AppendLine(StringResources.Strings.Get(39614));
                        query.AppendLine(StringResources.Strings.Get(39698));
                        query.AppendLine(StringResources.Strings.Get(39788));
                        query.AppendLine(StringResources.Strings.Get(39856));
                        query.AppendLine(StringResources.Strings.Get(39910));
                        query.AppendLine(StringResources.Strings.Get(39962));
                        query.AppendLine(StringResources.Strings.Get(40016));
                        query.AppendLine(StringResources.Strings.Get(40136));
                        query.AppendLine(StringResources.Strings.Get(40142));
                        query.AppendLine(StringResources.Strings.Get(40180));
                        query.AppendLine(StringResources.Strings.Get(40450));
                        query.AppendLine(StringResources.Strings.Get(40528));

                        // The whole text goes to setQuery in one call together with the connection
                        // just opened; all blocks travel in the same string, with no separate call
                        // per block. ToString is taken once, after the last entry, and any
                        // exception from this call reaches the catch below.
                        setQuery(query.ToString(), con);

                    }
                }
                else
                {
                    // Reached when servidor, usuario or password is blank after trimming; the
                    // message comes from resource entry 14580 and no connection is attempted.
                    mensajeError = StringResources.Strings.Get(14580);
                    estatusError = true;
                }
            }
            catch (Exception ex)
            {
                // Only the exception's Message is kept; its type and stack trace are dropped, so
                // the caller sees just this text next to a true result.
                mensajeError = ex.Message;
                estatusError = true;
            }


            // True here means either the blank-credential branch or an exception; false covers
            // both a completed send and the case where the connection was not open.
            return estatusError;
        }
    }
}
