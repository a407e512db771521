/*
 * Command-line front end for the FastReport designer. Main reads switches from the process
 * arguments, picks a run mode, checks the named files, and then exports a report, opens the
 * designer, previews a generated report or prints one directly. For generation and export it first
 * copies the template (-M) to the output file (-A), replacing -P and -N values and -C connection
 * strings line by line, so export and preview load the output file rather than the template.
 * Database commands given with -T run before and after a preview through ExecutaEventos, using the
 * connection from an earlier -C. Each run that reaches the designer form also re-registers the
 * .cgr and .cgv file associations and the icon in the per-user folder.
 */
namespace ValleFen {
    using System;
    using System.IO;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Windows.Forms;
    using Microsoft.Win32;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.OracleClient;
    using System.Data.SqlClient;
    using System.Data.OleDb;
    using FastReport.Utils;
using FastReport;

    /// <summary>
    /// Holds only static helpers and the Main entry point, and keeps no state shared between calls;
    /// all run state lives in Main's locals.
    /// </summary>
    static class ProgramLanvinexReport {
	    /// <summary>
	    /// Deletes the per-user ValleFen folder recursively. It is used by the -U switch.
	    /// </summary>
	    public static void ApagaAmbienteUsuario() {
	    		string caminhoUsuario = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ValleFen";
            // Checking first avoids the exception Directory.Delete raises for a missing path, so
            // -U also works on a machine where the folder was never created.
            if (System.IO.Directory.Exists(caminhoUsuario)) {
			System.IO.Directory.Delete(caminhoUsuario, true);
		    }
	    }
		/// <summary>
		/// Registers Extensao under HKEY_CLASSES_ROOT as pointing to AliasFile, and gives the alias
		/// a display name, an icon and identical open and edit commands. Parametros is placed
		/// between the quoted executable path and the quoted file name. Any exception, such as
		/// lacking rights to write HKEY_CLASSES_ROOT, is swallowed, so the caller gets no sign that
		/// the association was not made.
		/// </summary>
		public static void AssociaExtensao(bool Recriar, string Extensao, string AliasFile, string Parametros, string NomePrograma) {
			try {
				string caminhoIcone = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ValleFen\lanvinex-ico.ico";

				// Recriar forces the icon to be rewritten. The per-user folder is created first,
				// so FileStream can write the icon there.
				if (!File.Exists(caminhoIcone) | Recriar) {
					
					// cria ambiente do usuario
					Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ValleFen");
                    // This stream is closed by ReadWriteStream, which closes both of its streams
                    // once the copy ends.
                    FileStream Icone = new FileStream(caminhoIcone,System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    ReadWriteStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("ValleFen.lanvinex-ico.ico"), Icone);					

				}
				// With Recriar both trees are deleted whole, so the steps below build every key
				// from scratch instead of reopening old ones.
				if (Recriar) {
					if (Registry.ClassesRoot.OpenSubKey(Extensao) != null) {
						Registry.ClassesRoot.DeleteSubKeyTree(Extensao);
					}
					if (Registry.ClassesRoot.OpenSubKey(AliasFile) != null) {
						Registry.ClassesRoot.DeleteSubKeyTree(AliasFile);
					}
				}
				// Each key below is opened for writing when it exists and created otherwise; an
				// empty value name sets the key's default value.
				RegistryKey chaveExtensao = (Registry.ClassesRoot.OpenSubKey(Extensao) == null ? Registry.ClassesRoot.CreateSubKey(Extensao) : Registry.ClassesRoot.OpenSubKey(Extensao, true));
				chaveExtensao.SetValue("", AliasFile);
				RegistryKey chaveAlias = (Registry.ClassesRoot.OpenSubKey(AliasFile) == null ? Registry.ClassesRoot.CreateSubKey(AliasFile) : Registry.ClassesRoot.OpenSubKey(AliasFile, true));
				chaveAlias.SetValue("", NomePrograma);
				// DefaultIcon points at the icon file written above under the per-user folder, not
				// at the executable.
				RegistryKey chaveIcone = (chaveAlias.OpenSubKey("DefaultIcon") == null ? chaveAlias.CreateSubKey("DefaultIcon") : chaveAlias.OpenSubKey("DefaultIcon", true));
				chaveIcone.SetValue("", caminhoIcone);
				RegistryKey chaveShell = (chaveAlias.OpenSubKey("shell") == null ? chaveAlias.CreateSubKey("shell") : chaveAlias.OpenSubKey("shell"));
				RegistryKey chaveAbrir = (chaveShell.OpenSubKey("open") == null ? chaveShell.CreateSubKey("open") : chaveShell.OpenSubKey("open"));
				RegistryKey chaveComandoAbrir = (chaveAbrir.OpenSubKey("command") == null ? chaveAbrir.CreateSubKey("command") : chaveAbrir.OpenSubKey("command", true));
				// Only the executable is quoted, and the file name is quoted right after the
				// switches, so it arrives inside the last one. Example: "...exe" -E: -M:"%1".
				chaveComandoAbrir.SetValue("", "\"" + Assembly.GetExecutingAssembly().Location + "\"" + Parametros + "\"%1\"");
				// The edit verb gets the same command as open, so both verbs launch the program
				// with the same switches.
				RegistryKey chaveEditar = (chaveShell.OpenSubKey("edit") == null ? chaveShell.CreateSubKey("edit") : chaveShell.OpenSubKey("edit"));
				RegistryKey chaveComandoEditar = (chaveEditar.OpenSubKey("command") == null ? chaveEditar.CreateSubKey("command") : chaveEditar.OpenSubKey("command", true));
				chaveComandoEditar.SetValue("", "\"" + Assembly.GetExecutingAssembly().Location + "\"" + Parametros + "\"%1\"");
			} catch {
			}
		}
        /// <summary>
        /// Copies readStream into writeStream in chunks of up to 256 bytes until Read returns 0,
        /// then closes both streams, so the caller must not use either one afterwards.
        /// </summary>
        private static void ReadWriteStream(Stream readStream, Stream writeStream)
        {
            int Length = 256;
            Byte[] buffer = new Byte[Length];
            int bytesRead = readStream.Read(buffer, 0, Length);
            // Read the stream and write it to the end of the file until there 
            // is nothing left.
            while (bytesRead > 0)
            {
                writeStream.Write(buffer, 0, bytesRead);
                bytesRead = readStream.Read(buffer, 0, Length);
            }
            readStream.Close();
            writeStream.Close();
        }
        
        /// <summary>
        /// Sets the designer window's title, taskbar button, MDI mode and icon. The icon comes from
        /// the same embedded resource that AssociaExtensao writes to disk. Config.PreviewSettings
        /// is a global FastReport setting, so it also affects preview windows opened later.
        /// </summary>
        public static void PersonalizaFormDesigner(FastReport.Design.StandardDesigner.Office2007DesignerForm FormDesigner) {
			FormDesigner.ShowInTaskbar = true;
			FormDesigner.Designer.MdiMode = true;
			FormDesigner.EnableCustomStyle = false;
			FormDesigner.EnableGlass = false;
			FormDesigner.TitleText = "LANVINEX Report";
			FormDesigner.Text = "LANVINEX Report";
			Config.PreviewSettings.ShowInTaskbar = true;
			Stream reportIconManifest = Assembly.GetExecutingAssembly().GetManifestResourceStream("ValleFen.lanvinex-ico.ico");
            FormDesigner.Icon = new Icon(reportIconManifest);
        }
		/// <summary>
		/// Returns true as soon as any element is non-null and false for an all-null or empty
		/// array. Main uses it to see whether any -P, -C or -N argument survived parsing.
		/// </summary>
		public static bool ListaComParametrosNaoNulos(string[] ListaLida) {
			bool Ret = false;
			for (int i = 0; i < ListaLida.Length; i++) {
				if (ListaLida[i] != null) Ret = true;
				if (Ret) return Ret;
			}
			return Ret;
		}
        /// <summary>
        /// Joins the elements from IndexInicio onward with SplitChar, undoing an earlier Split.
        /// Example: "-M:C:\a.frx" split on ':' gives ["-M","C","\a.frx"], and joining from index 1
        /// gives back "C:\a.frx". The separator is added only once the result is non-empty, so a
        /// leading empty element adds no separator; an IndexInicio past the end yields "".
        /// </summary>
        public static string MontaParametro(string[] ListaLida, string SplitChar, int IndexInicio)
        {
            string Ret = "";
            if (ListaLida.Length > 0)
            {
                for (int i = IndexInicio; i < ListaLida.Length; i++)
                {
                    if (Ret != "") Ret += SplitChar;
                    Ret += ListaLida[i];
                }
            }
            return Ret;
        }
        /// <summary>
        /// One database command from a -T switch: Tipo selects when it runs ("A" before the
        /// preview, "D" after), and Conexao and Provider are copied from the -C switch already
        /// parsed when the event is added.
        /// </summary>
        public class Eventos {
			public string Tipo;
			public string Comando;
			public string Conexao;
			public string Provider;
			public Eventos(string pTipo, string pComando, string pConexao, string pProvider) {
				this.Tipo = pTipo;
				this.Comando = pComando;
				this.Conexao = pConexao;
				this.Provider = pProvider;
			}
		}
        /// <summary>
        /// Run modes chosen by the switches. Ambiente is turned into Design before dispatch, and
        /// Nenhum means nothing is run unless the user accepts the Design prompt.
        /// </summary>
        public enum TipoExecucao {
			Design = 0,
			Editor = 1,
			Visulizador = 2,
			Gerador = 3,
			Ambiente = 4,
			Exportacao = 5,
			Nenhum = 6,
			ImprimeDireto = 7
		}
		/// <summary>
		/// Export formats accepted by -F. Nenhum marks an unknown format name and makes the export
		/// check in Main fail.
		/// </summary>
		public enum TipoExportacao {
			PDF = 0,
			RTF = 1,
			HTML = 2,
			MHT = 3,
			XML = 4,
			XLSX = 5,
			PPTX = 6,
			ODS = 7,
			CSV = 8,
			DBF = 9,
			JPG = 10,
			TXT = 11,
			Nenhum = 12
		}
		/// <summary>
		/// Runs, in list order, every event whose Tipo matches, each on its own new connection
		/// chosen by Provider: "ORA" for Oracle, "SQL" for SQL Server, anything else for OLE DB. It
		/// stops and returns false at the first failing event, so later events are not run; it
		/// returns true when all succeed or when none match.
		/// </summary>
		public static bool ExecutaEventos(List<Eventos> ListaEventos, string Tipo) {
			foreach (Eventos evento in ListaEventos) {
				if (evento.Tipo == Tipo) {
					DbConnection con = null;
					DbCommand com = null;
					try {
						if (evento.Provider == "ORA") {
							con = new OracleConnection(evento.Conexao);
							com = new OracleCommand(evento.Comando, (OracleConnection)con);
						} else if (evento.Provider == "SQL") {
							con = new SqlConnection(evento.Conexao);
							com = new SqlCommand(evento.Comando, (SqlConnection)con);
						} else {
							con = new OleDbConnection(evento.Conexao);
							com = new OleDbCommand(evento.Comando, (OleDbConnection)con);
						}
						// For Oracle and OLE DB, a command starting with "EXEC " loses that prefix
						// and runs as a stored procedure by name; SQL Server gets the EXEC text
						// unchanged as a plain text command.
						if (evento.Comando.Trim().StartsWith("EXEC ") && evento.Provider != "SQL") {
							com.CommandText = com.CommandText.Substring(5, evento.Comando.Trim().Length - 5);
							com.CommandType = CommandType.StoredProcedure;
						} else com.CommandType = CommandType.Text;
						con.Open();
						com.ExecuteNonQuery();
						con.Close();
					} catch {
						if (con != null) { con.Close(); con.Dispose(); }
						if (com != null) { com.Dispose(); }
						return false;
					}
				}
			}
			return true;
		}

        /// <summary>
        /// Returns the printer to use: the requested name if PrinterSettings reports it valid,
        /// otherwise the default printer's name, which is also what an empty name returns.
        /// </summary>
        public static string DefineImpressora(string namePrinter)
        {
            PrinterSettings settings = new PrinterSettings();
            string printerOriginal = "";
            if (namePrinter != "" || !String.IsNullOrEmpty(namePrinter))
            {
                printerOriginal = settings.PrinterName;
                settings.PrinterName = namePrinter;
                if (settings.IsValid) return settings.PrinterName;
                else
                {
                    // Restoring the name saved before the change makes an unknown printer fall
                    // back to the system default instead of failing later at print time.
                    settings.PrinterName = printerOriginal;
                    return settings.PrinterName;
                }
            }
            else { return settings.PrinterName; }
        }
        [STAThread]
		static void Main() {
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// Element 0 is the program path, so one element means no switches were given and the
			// designer opens empty.
			String[] ListaLida = Environment.GetCommandLineArgs();
			TipoExecucao VTipoExecucao = TipoExecucao.Nenhum;
            string VArqModeloEntrada = "";
			string VArqRelatorioSaida = "";
			string VConexao = "";
			string VConexaoProvider = "";
            string VPrinter = "";
			TipoExportacao VTipoExportacao = TipoExportacao.Nenhum;
			bool VAbrirNoVisualizador = false;
			bool VArquivoSaidaExiste = false;
			string VArqExportacao = "";
			string VExtensao = "";
			List<Eventos> ListaEventos = new List<Eventos>();

            if (ListaLida.Length == 1)
            {
                VTipoExecucao = TipoExecucao.Design;
            }
            else
            {
            	// Nulling this entry keeps it out of switch parsing and out of the later
            	// substitution pass over ListaLida.
            	ListaLida[0] = null; // Apaga primeira Linha que e' referente ao Programa que esta' sendo executado
				// indiceParametro tracks the position of Parametro so that a handled switch can be
				// nulled in ListaLida at the end of the loop body.
				int indiceParametro = 0;
                foreach (string Parametro in ListaLida)
                {
                    if (Parametro != null)
                    {
                        // Only the text before the first ':' names the switch; values that contain
                        // colons, such as drive paths, are rejoined with MontaParametro.
                        string[] arqTemp = Parametro.Split(':');
                        // Mode switches are applied in argument order, so the last one wins; for
                        // example "-G -E" ends in Editor mode.
                        if ((arqTemp[0]).ToUpper() == "-S")
                                VTipoExecucao = TipoExecucao.Ambiente;
                        // -U deletes the per-user folder at once, during parsing, before any later
                        // switch is read.
                        if ((arqTemp[0]).ToUpper() == "-U") { ApagaAmbienteUsuario();VTipoExecucao = TipoExecucao.Ambiente; }
                        if ((arqTemp[0]).ToUpper() == "-F")
                        {
                            // The text after "-F:" is split at '='. The left side is the format
                            // name, which is case-sensitive, and the right side is the export
                            // target path, stored in VArqExportacao. Without an '=', parArq[1]
                            // throws.
                            String[] parArq = MontaParametro(arqTemp, ":", 1).Split('=');
                            VArqExportacao = parArq[1];
                            VExtensao = parArq[0].Trim();
                            switch (VExtensao)
                            {
                                case "PDF": VTipoExportacao = TipoExportacao.PDF; break;
                                case "RTF": VTipoExportacao = TipoExportacao.RTF; break;
                                case "HTML": VTipoExportacao = TipoExportacao.HTML; break;
                                case "MHT": VTipoExportacao = TipoExportacao.MHT; break;
                                case "XML": VTipoExportacao = TipoExportacao.XML; break;
                                case "XLSX": VTipoExportacao = TipoExportacao.XLSX; break;
                                case "CSV": VTipoExportacao = TipoExportacao.CSV; break;
                                case "DBF": VTipoExportacao = TipoExportacao.DBF; break;
                                case "PPTX": VTipoExportacao = TipoExportacao.PPTX; break;
                                case "ODS": VTipoExportacao = TipoExportacao.ODS; break;
                                case "TXT": VTipoExportacao = TipoExportacao.TXT; break;
                                case "JPG": VTipoExportacao = TipoExportacao.JPG; break;
                                default: VTipoExportacao = TipoExportacao.Nenhum; break;
                            }
                            // -F also sets the mode, so a mode switch given after -F replaces
                            // Exportacao.
                            VTipoExecucao = TipoExecucao.Exportacao;
                        }
                        else if ((arqTemp[0]).ToUpper() == "-B") VAbrirNoVisualizador = true;
                        else if ((arqTemp[0]).ToUpper() == "-A")
                        {
                            VArqRelatorioSaida = MontaParametro(arqTemp, ":", 1);
                            VArquivoSaidaExiste = System.IO.File.Exists(VArqRelatorioSaida);
                            // The last three characters of the output path are used only by the
                            // direct-print check, which accepts exactly "frx" or "cgr" in lower
                            // case.
                            VExtensao = VArqRelatorioSaida.Substring(VArqRelatorioSaida.Length - 3);
                        }
                        else if ((arqTemp[0]).ToUpper() == "-M") VArqModeloEntrada = MontaParametro(arqTemp, ":", 1);
                        else if ((arqTemp[0]).ToUpper() == "-E") VTipoExecucao = TipoExecucao.Editor;
                        else if ((arqTemp[0]).ToUpper() == "-V") VTipoExecucao = TipoExecucao.Visulizador;
                        else if ((arqTemp[0]).ToUpper() == "-G") VTipoExecucao = TipoExecucao.Gerador;
                        else if ((arqTemp[0]).ToUpper() == "-D") VTipoExecucao = TipoExecucao.Design;
                        else if ((arqTemp[0]) == "-ID") {
                            VTipoExecucao = TipoExecucao.ImprimeDireto;
                            VPrinter = MontaParametro(arqTemp, ":", 1);
                        }

                        else if ((arqTemp[0]).ToUpper() == "-C")
						{
							// Value format is key=PPP?connection. For "-C:Banco=SQL:Server=a", the
							// joined text "Banco=SQL:Server=a" split on '=' and rejoined from
							// index 1 gives "SQL:Server=a". Its first three characters, "SQL",
							// become the provider, and the character after them is skipped,
							// leaving "Server=a".
							VConexao = MontaParametro(MontaParametro(arqTemp, ":", 1).Split('='), "=", 1);
							VConexaoProvider = VConexao.Substring(0, 3);
							VConexao = VConexao.Substring(4, VConexao.Length - 4);
						}
						else if ((arqTemp[0]).ToUpper() == "-T") 
						{
							// With more than one ':' in the switch, such as "-T:A:EXEC proc", the
							// event type is the single character at index 3 and the command is
							// everything from index 5. Otherwise "-T:A=update x" is split on '='
							// into type "A" and command "update x". Either way the event keeps the
							// connection from the last -C seen so far, so -C must come before -T.
							if (Parametro.Length - Parametro.Replace(":", "").Length > 1) ListaEventos.Add(new Eventos(Parametro.Substring(3, 1), Parametro.Substring(5, Parametro.Length - 5), VConexao, VConexaoProvider));
							else {
								string[] arqTemp2 = arqTemp[1].Split('=');
								ListaEventos.Add(new Eventos(arqTemp2[0], MontaParametro(arqTemp2,"=", 1), VConexao, VConexaoProvider));
							}
						}
						// Every switch except -P, -C and -N is cleared here, so the entries left
						// non-null in ListaLida are exactly the substitutions applied when the
						// output file is generated.
						if ((arqTemp[0]).ToUpper() != "-P" && (arqTemp[0]).ToUpper() != "-C" && (arqTemp[0]).ToUpper() != "-N") ListaLida[indiceParametro] = null;
					}
					indiceParametro++;
				}
                // Nenhum skips all checks and generation; the prompt after parsing handles it.
                if (VTipoExecucao == TipoExecucao.Nenhum)
                {}
                else
                {
                    // A missing template in Editor mode lets the user switch to Design mode
                    // instead of ending the run.
                    if (VTipoExecucao == TipoExecucao.Editor && !System.IO.File.Exists(VArqModeloEntrada))
                    {
                        MessageBox.Show("O arquivo '" + VArqModeloEntrada + "' não é válido para edição.\rVerifique a existência e as permissões do arquivo.", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        if (MessageBox.Show("Deseja iniciar o LANVINEX Report em modo Design para a criação de um novo relatório?", "LANVINEX Report", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
                            VTipoExecucao = TipoExecucao.Design;
                        else return;
                    }
                    else if (VTipoExecucao == TipoExecucao.Visulizador && !System.IO.File.Exists(VArqRelatorioSaida))
                    {
                        MessageBox.Show("O arquivo '" + VArqRelatorioSaida + "' não é válido para visualização.\rVerifique a existência e as permissões do arquivo", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    else if (VTipoExecucao == TipoExecucao.Gerador)
                    {
                        if (!System.IO.File.Exists(VArqModeloEntrada) || String.IsNullOrEmpty(VArqRelatorioSaida))
                        {
                            MessageBox.Show("A geração do relatório não pode ser executada.\rVerifique a existência e as permissões do arquivo '" + VArqModeloEntrada + "'", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else if (VTipoExecucao == TipoExecucao.Exportacao)
                    {
                        if (!System.IO.File.Exists(VArqModeloEntrada) || String.IsNullOrEmpty(VArqExportacao) || String.IsNullOrEmpty(VArqRelatorioSaida) || VTipoExportacao == TipoExportacao.Nenhum)
                        {
                            MessageBox.Show("A geração do relatório para exportação no formato definido não pode ser executada.\rVerifique a existência do modelo e as permissões dos arquivos.", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                    }
                    else if (VTipoExecucao == TipoExecucao.ImprimeDireto)
                    {
                        // VArquivoSaidaExiste was captured when -A was parsed. Environment.Exit
                        // ends the process here, before any designer form is created.
                        if (!VArquivoSaidaExiste)
                        {
                            MessageBox.Show("Não foi possível imprimir pois o arquivo não existe.");
                            Environment.Exit(0);
                        }
                        if (VExtensao != "frx" && VExtensao != "cgr")
                        {
                            MessageBox.Show("Formato de arquivo não suportado para impressão direta");
                            Environment.Exit(0);
                        }
                    }
                    
                    // Deleting any existing output first lets File.Copy below, which does not
                    // overwrite, succeed, and makes the generated file start empty.
                    if (VTipoExecucao == TipoExecucao.Gerador || VTipoExecucao == TipoExecucao.Exportacao)
                    {
                        if (System.IO.File.Exists(VArqRelatorioSaida)) System.IO.File.Delete(VArqRelatorioSaida);
                        if (ListaLida.Length > 0 && ListaComParametrosNaoNulos(ListaLida)) // Só criar se existir algum parâmetro definido
                        {
                            System.IO.StreamReader arq = null;
                            System.IO.StreamWriter arqOut = null;
                            try
                            {
                                arq = new System.IO.StreamReader(VArqModeloEntrada);
                                arqOut = new System.IO.StreamWriter(VArqRelatorioSaida);
                                string reportTemp = "";
                                // The template is read line by line until ReadLine returns null.
                                // Each line gets every surviving substitution before it is written
                                // out.
                                while (reportTemp != null) // Se for null é fim 
                                {
                                    reportTemp = arq.ReadLine();
                                    if (reportTemp != null)
                                    {
                                        for (indiceParametro = 0; indiceParametro < ListaLida.Length; indiceParametro++)
                                        {
                                            if (ListaLida[indiceParametro] != null)
                                            {
                                                string[] arqTemp = ListaLida[indiceParametro].Split('=');
                                                // A -C entry such as "-C:Banco=SQL:Server=a" looks
                                                // for Name="Banco" ConnectionString=" in the line. A
                                                // match at index 0 is not replaced.
                                                if (arqTemp[0].Substring(0, 3).ToUpper() == "-C:")
                                                {
                                                    string chaveConexao = arqTemp[0].Substring(3, arqTemp[0].Length - 3);
                                                    string procuraConexao = "Name=\"" + chaveConexao + "\" ConnectionString=\"";
                                                    int indiceInicioConexao = reportTemp.IndexOf(procuraConexao);
                                                    if (indiceInicioConexao > 0)
                                                    {
                                                        VConexao = "";
                                                        for (int i = 1; i < arqTemp.Length; i++) VConexao = VConexao + (String.IsNullOrEmpty(VConexao) ? "" : "=") + arqTemp[i];
                                                        VConexao = VConexao.Substring(4, VConexao.Length - 4);
                                                        // The line is cut after the search text and ended
                                                        // with the new connection string plus "\">", so
                                                        // anything that followed the old connection string
                                                        // on that line is dropped.
                                                        reportTemp = reportTemp.Substring(0, indiceInicioConexao) + procuraConexao + VConexao + "\">";
                                                    }
                                                }
                                                else
                                                {
                                                    // -N names are matched wrapped in '%', while -P
                                                    // names are matched bare. For example,
                                                    // "-N:Cliente=42" replaces "%Cliente%" with "42",
                                                    // and "-P:Cliente=42" replaces every "Cliente". An
                                                    // empty value is written as a single space.
                                                    string caractereEncapsula = (arqTemp[0].Substring(0, 2) == "-N" ? "%" : String.Empty);
                                                    reportTemp = reportTemp.Replace(caractereEncapsula + arqTemp[0].Substring(3, arqTemp[0].Length - 3) + caractereEncapsula, String.IsNullOrEmpty(arqTemp[1]) ? " " : arqTemp[1]);
                                                    // The same replacement is applied to the commands of
                                                    // every -T event, so event SQL can use the same
                                                    // parameters as the report.
                                                    for (int i = 0; i < ListaEventos.Count; i++) ListaEventos[i].Comando = ListaEventos[i].Comando.Replace(caractereEncapsula + arqTemp[0].Substring(3, arqTemp[0].Length - 3) + caractereEncapsula, String.IsNullOrEmpty(arqTemp[1]) ? " " : arqTemp[1]);
                                                }
                                            }
                                        }
                                        // Lines that start with "<CommandParameter" are left out
                                        // of the generated report.
                                        if (!reportTemp.Trim().StartsWith("<CommandParameter")) arqOut.WriteLine(reportTemp);
                                    }
                                } // Fim do WHILE -> ReportTemp != null
                                arq.Close();
                                arqOut.Close();
                                // Generator runs switch to preview mode only if the output file
                                // was written; export runs stay in export mode so the export
                                // branch loads the generated file.
                                if (VTipoExecucao != TipoExecucao.Exportacao)
                                {
                                    if (System.IO.File.Exists(VArqRelatorioSaida))
                                        VTipoExecucao = TipoExecucao.Visulizador;
                                    else
                                        VTipoExecucao = TipoExecucao.Nenhum;
                                }
                            }
                            catch
                            {
                                if (arq != null) arq.Close();
                                if (arqOut != null) arqOut.Close();
                                // Setting Nenhum here leads, because arguments were given, to the
                                // prompt offering Design mode.
                                VTipoExecucao = TipoExecucao.Nenhum;
                            }
                        }
                        else
                        // Cria copia de arquivo
                        {
                            try
                            {
                                // With no substitutions, the output is a plain copy of the
                                // template; this also throws if the output path is empty.
                                System.IO.File.Copy(VArqModeloEntrada, VArqRelatorioSaida);
                                if (VTipoExecucao != TipoExecucao.Exportacao)
                                {
                                    VTipoExecucao = TipoExecucao.Visulizador;
                                }
                            }
                            catch
                            {
                                MessageBox.Show("Não foi possível criar o relatório.\rVerifique o arquivo a gerar no cadastro do relatório.", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                VTipoExecucao = TipoExecucao.Nenhum;
                            }
                        }
                    }
                }
            }
			// -S and -U only prepare the environment and then open the designer empty.
			if (VTipoExecucao == TipoExecucao.Ambiente)
			{
				VTipoExecucao = TipoExecucao.Design;
			}
			else if (VTipoExecucao == TipoExecucao.Nenhum && ListaLida.Length > 1)
			{
				if (MessageBox.Show("Existem erros nos parâmetros de chamada do LANVINEX Report.\rDeseja inicializar o editor em modo design?", "LANVINEX Report", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.OK)
					VTipoExecucao = TipoExecucao.Design;
			}
			// A failed validation above has already ended Main, so it never reaches this point.
			if (VTipoExecucao != TipoExecucao.Nenhum)
			{
				if (VTipoExecucao == TipoExecucao.Exportacao)
				{
                    // Export loads the generated output file, not the template, prepares it and
                    // writes it to the -F target path. ShowProgress is turned off both globally
                    // and on each exporter, so no progress window appears.
                    using (Report VReport = new Report()) {
						try {
							Config.ReportSettings.ShowProgress = false;
							VReport.Load(VArqRelatorioSaida);
							VReport.Prepare();
							if (VTipoExportacao == TipoExportacao.PDF) {
								FastReport.Export.Pdf.PDFExport PDFExport = new FastReport.Export.Pdf.PDFExport();
								PDFExport.ShowProgress = false;
								VReport.Export(PDFExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.CSV) {
								FastReport.Export.Csv.CSVExport CSVExport = new FastReport.Export.Csv.CSVExport();
								CSVExport.ShowProgress = false;
								VReport.Export(CSVExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.DBF) {
								FastReport.Export.Dbf.DBFExport DBFExport = new FastReport.Export.Dbf.DBFExport();
								DBFExport.ShowProgress = false;
								VReport.Export(DBFExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.HTML) {
								FastReport.Export.Html.HTMLExport HTMLExport = new FastReport.Export.Html.HTMLExport();
								HTMLExport.ShowProgress = false;
								VReport.Export(HTMLExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.JPG) {
								FastReport.Export.Image.ImageExport JPGExport = new FastReport.Export.Image.ImageExport();
								JPGExport.ShowProgress = false;
								JPGExport.ImageFormat = FastReport.Export.Image.ImageExportFormat.Jpeg;
								VReport.Export(JPGExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.MHT) {
								FastReport.Export.Mht.MHTExport MHTExport = new FastReport.Export.Mht.MHTExport();
								MHTExport.ShowProgress = false;
								VReport.Export(MHTExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.ODS) {
								FastReport.Export.Odf.ODSExport ODSExport = new FastReport.Export.Odf.ODSExport();
								ODSExport.ShowProgress = false;
								VReport.Export(ODSExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.RTF) {
								FastReport.Export.RichText.RTFExport RTFExport = new FastReport.Export.RichText.RTFExport();
								RTFExport.ShowProgress = false;
								VReport.Export(RTFExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.XML) {
								FastReport.Export.Xml.XMLExport XMLExport = new FastReport.Export.Xml.XMLExport();
								XMLExport.ShowProgress = false;
								VReport.Export(XMLExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.PPTX) {
								FastReport.Export.OoXML.PowerPoint2007Export PPTXExport = new FastReport.Export.OoXML.PowerPoint2007Export();
								PPTXExport.ShowProgress = false;
								VReport.Export(PPTXExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.XLSX) {
								FastReport.Export.OoXML.Excel2007Export XLSXExport = new FastReport.Export.OoXML.Excel2007Export();
								XLSXExport.ShowProgress = false;
								VReport.Export(XLSXExport, VArqExportacao);
							} else if (VTipoExportacao == TipoExportacao.TXT) {
								// TXT reuses the CSV exporter with an empty separator, so column
								// values are written next to each other without a delimiter.
								FastReport.Export.Csv.CSVExport TXTExport = new FastReport.Export.Csv.CSVExport();
								TXTExport.Separator = String.Empty;
								TXTExport.ShowProgress = false;
								VReport.Export(TXTExport, VArqExportacao);
							}
							// -B opens the exported file through the shell with whatever program
							// is associated with its extension.
							if (VAbrirNoVisualizador) System.Diagnostics.Process.Start(VArqExportacao);
						} catch (Exception error) {
							MessageBox.Show(error.Message);
						}
						// The export path ends here without showing any form.
						Application.Exit();
					}
				}
				else
				{
					
					// Every mode other than export and Nenhum goes through this form, including
					// preview and direct print, which load the file without showing it as a
					// dialog.
					FastReport.Design.StandardDesigner.Office2007DesignerForm FormDesigner = new FastReport.Design.StandardDesigner.Office2007DesignerForm();					
					PersonalizaFormDesigner(FormDesigner);
					
					// The associations are rebuilt on every such run with Recriar true, so the
					// icon file and registry keys are rewritten each time.
					AssociaExtensao(true, ".cgr", "cgrfile", " -E: -M:", "LANVINEX Report - Design");
					AssociaExtensao(true, ".cgv", "cgvfile", " -V: -A:", "LANVINEX Report - Visualizador");
					
					if (VTipoExecucao == TipoExecucao.Visulizador)
					{
						// Preview order: load the generated report, run the "A" events, show the
						// preview, then run the "D" events. A failing "A" event cancels the
						// preview.
						FormDesigner.Designer.cmdOpen.LoadFile(VArqRelatorioSaida);
						if (ExecutaEventos(ListaEventos, "A"))
						{
							FormDesigner.Designer.cmdPreview.Invoke();
							if (!ExecutaEventos(ListaEventos, "D")) {
								MessageBox.Show("Não foi possível executar um ou mais eventos depois do processamento do relatório.\rVerifique os eventos do relatório.", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
								return;
							}
						}
						else {
							MessageBox.Show("Não foi possível executar um ou mais eventos antes do processamento do relatório.\rO processamento atual será cancelado.", "LANVINEX Report", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
					}
					else if (VTipoExecucao == TipoExecucao.Editor)
                    {
                        FormDesigner.Designer.cmdOpen.LoadFile(VArqModeloEntrada);
                        FormDesigner.ShowDialog();
                        return;
                    }
                    else if (VTipoExecucao == TipoExecucao.Design)
                    {
                        FormDesigner.ShowDialog();
                        return;
                    }
					else if(VArquivoSaidaExiste && VTipoExecucao == TipoExecucao.ImprimeDireto)
                    {
                        try
                        {
                            // The printer name is upper-cased before validation; an invalid name
                            // falls back to the default printer.
                            VPrinter = DefineImpressora(VPrinter.ToUpper());
                            FormDesigner.Designer.cmdOpen.LoadFile(VArqRelatorioSaida);
                            FormDesigner.Designer.ActiveReport.PrintSettings.Printer = VPrinter;
                            // Turning off the print dialog sends the report straight to the chosen
                            // printer.
                            FormDesigner.Designer.ActiveReport.PrintSettings.ShowDialog = false;
                            FormDesigner.Designer.ActiveReport.Print();
                        }
                        catch (Exception error)
                        {
                            MessageBox.Show(error.Message);
                        }
                    }
				}
			}
		}
	}
}
