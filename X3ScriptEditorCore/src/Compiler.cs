/*
 * Compiles a script held as a list of text lines into a Script object. parse trims each line and
 * passes it to parseLine. parseLine recognises comments, labels, goto, gosub and block keywords by
 * their text. Other lines are split by regex into parameter tokens and leftover command words,
 * which parseCommand matches against XData command keys, jump prefixes, call-script handling or
 * the expression parser. A failing line adds its exception to _exceptions and compilation goes on;
 * finaliseJumps, which numbers commands, inserts extra commands and fills in jump destinations,
 * runs only when no line failed. The per-line helpers read _currentLine, _lineNumber, _inComment
 * and _script as parse leaves them, and unused variables and arguments are reported as warnings at
 * the end.
 */
namespace X3_Script_Editor
{

using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Main X3 script compiler - takes an X3 script in text format and compiles
/// it into a <c>Script</c> object.
/// </summary>
public class Compiler
{
    /// <summary>
    /// Supplies the command keys, parameter definitions and name tables that every lookup in this
    /// class reads; set once in the constructor.
    /// </summary>
    XData _xdata;
    /// <summary>
    /// True only while parseLine re-parses the text after a leading '*'. While it is set, new
    /// variables are not added to the script, use-before-assign warnings are skipped, and a further
    /// nested '*' yields null.
    /// </summary>
    bool _inComment;
    /// <summary>
    /// Prefixes recognised at the start of a line. parseCommand and fixTrickyCommands scan from
    /// index 2, so the two "=" entries are never taken as jump prefixes there. Each longer form
    /// sits before the shorter form it begins with ("if not" before "if", "while not" before
    /// "while"), so the first match is the longer text.
    /// </summary>
    string[] _jumpCommands;
    /// <summary>
    /// The trimmed source line, kept as read: parseLine edits its own copy, while the '='
    /// placeholder check and the expression parsers in parseCommand re-read this original text.
    /// </summary>
    string _currentLine;
    /// <summary>
    /// Zero-based index of the line being compiled; XSE_ParseException receives this value
    /// directly, while warning texts add 1 to it.
    /// </summary>
    int _lineNumber;
    /// <summary>
    /// The Script under construction; replaced at the start of every parse call and filled by
    /// parseLine and its helpers.
    /// </summary>
    Script _script;
    Regex _rex_variables;
    string _filename;
    /// <summary>
    /// When this is GameMode.X2, constant ids from parameters and expressions are passed through
    /// ConvertX2Constants.
    /// </summary>
    GameMode _gameTarget;

	/// <summary>
	/// Operator text to operator code, filled by setupOperatorConverter. StringDictionary treats
	/// keys case-insensitively, so "mod" and "MOD" share one entry and "and" also finds the "AND"
	/// code.
	/// </summary>
	public System.Collections.Specialized.StringDictionary OperatorConverter = new System.Collections.Specialized.StringDictionary();

    /// <summary>
    /// Line errors and jump errors collect here instead of stopping compilation; the Exceptions
    /// property returns this same list, as Warnings does for _warnings.
    /// </summary>
    public ArrayList _exceptions = new ArrayList();
    public ArrayList _warnings   = new ArrayList();
    /// <summary>
    /// Names that count as assigned before use: script arguments and the return variables of
    /// call-script commands. Cleared at the start of each parse.
    /// </summary>
    ArrayList _variableChecker   = new ArrayList();
    /// <summary>
    /// Label name to the one-based line where it was defined; used only to reject a second label
    /// with the same name.
    /// </summary>
    Dictionary<string, int> _labels = new Dictionary<string, int>();

	/// <summary>
	/// Constructor - takes an <c>XData</c> object that defines how commands are conveted.
	/// </summary>
	/// <param name="data">The <c>XData</c> object to use for command definitions.</param>
	public Compiler(XData data)
	{
        // Runs before anything else so that expression conversion has its operator codes.
        setupOperatorConverter();

        _xdata = data;
        _inComment = false;

        // Fixed order array; indexes 0 and 1 hold the assignment forms that the jump scans skip.
        _jumpCommands = new string[11];
        _jumpCommands[0] = " = ";
        _jumpCommands[1] = "=";
        _jumpCommands[2] = "START";
        _jumpCommands[3] = "if not";
        _jumpCommands[4] = "if";
        _jumpCommands[5] = "else if not";
        _jumpCommands[6] = "else if";
        _jumpCommands[7] = "skip if not";
        _jumpCommands[8] = "skip if";
        _jumpCommands[9] = "while not";
        _jumpCommands[10] = "while";

        // In this mode the "skip if not" slot holds "do if" instead, so "skip if not" is no longer
        // taken as a jump prefix; finaliseJumps gives "do if" the same code bits as "skip if not".
        if (data.GameMode == GameMode.X3AP) {
            _jumpCommands[7] = "do if";
        }

        // Each match becomes one parameter in parseParameters, and the same pattern is removed
        // from the line to leave the command words. The number alternatives need a leading
        // whitespace character, which is why parseLine first puts a space in front of numbers that
        // follow symbols such as "=".
        _rex_variables = new Regex(
                    @"(\$\w[\w.\d]*) |				# variables
					  (\[[A-Za-z._][A-Za-z._\s\d]+\]) |		# constants (can't start with numbers)
					  (\s\-\d+) |				# negative numbers
					  (\s\d+) |					# positive numbers
					  ('[^'\\]*(?:\\.[^'\\]*)*') |		# strings between single quotes
					  (null) |				# nulls
                      ({[^}]+})                     # literals
					  ", RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);
	}
	
	/// <summary>
	/// Gets the list of compiler exceptions from the compilation process.
	/// </summary>
	public ArrayList Exceptions { get { return _exceptions;} }

	/// <summary>
	/// Gets the list of compiler warnings from the compilation process.
	/// </summary>
	public ArrayList Warnings { get { return _warnings;} }

	/// <summary>
	/// This is the main function of the the Compiler object.
	/// It takes an ArrayList of strings (the X3 script code) and converts
	/// it into a <c>Script</c> object.
	/// </summary>
	/// <param name="code">The lines of X3 script code.</param>
	/// <returns>An X3 <c>Script</c> object loaded with commands and variables from the X3 script code.</returns>
	public Script parse(ArrayList code, ArrayList arguments, string filename, GameMode game)
	{
        // Per-call state is reset here so one Compiler can compile several scripts in turn;
        // _inComment is not reset.
        _exceptions.Clear();
        _warnings.Clear();
        _variableChecker.Clear();
        _labels.Clear();
		
        _gameTarget = game;
        _filename = filename;

		_script = new Script(_xdata, game);

        // Arguments are registered before any line is read so their names count as assigned and
        // are not reported as used before assignment.
        foreach (ScriptArgument sa in arguments) {
            _script.addArgument( sa );
            _variableChecker.Add(sa.Name);
        }

        _lineNumber = 0;
        while (_lineNumber < code.Count) {
            // The stored _currentLine is this trimmed text, which later steps compare against.
            _currentLine = (code[_lineNumber] as string).Trim();
            // An exception from any line is recorded and the loop moves on, so one run reports the
            // errors of every bad line rather than only the first.
            try {
                ScriptCommand cmd = parseLine(_currentLine);

                if (cmd != null) {
                    _script.addScriptCommand(cmd);

                    // Hidden commands are kept in both the main list and the hidden list.
                    if (cmd.Type == ScriptCommand.CommandType.HiddenCommand)
                        _script.addHiddenScriptCommand(cmd);
                }
            } catch (Exception e) { 
                _exceptions.Add(e);
            }
			
            _lineNumber++;
		}

        // Jump matching walks the complete command list, so it runs only when every line compiled;
        // otherwise only the line errors are reported.
        if (_exceptions.Count == 0)
            finaliseJumps();

        // A variable counts as unused when nothing read it (uses is 0). Variables with
        // declarationLine -1 are skipped, so only those given a line or marked -2 are reported.
        foreach (Variable v in _script.Variables) {
            if (v.uses == 0 && (v.declarationLine >= 0 || v.declarationLine == -2)) {
                bool arg = false;
                // Arguments are matched by name so they get their own warning text, which carries
                // no line number.
                foreach (ScriptArgument sa in _script.Arguments) {
                    if (sa.Name == v.Name) {
                        arg = true; 
                        break;
                    }
                }

                if (arg)
                    _warnings.Add("Unused script argument '$" + v.Name + "'");
                else
                    _warnings.Add("Unused variable '$" + v.Name + "' on line " + v.declarationLine);
            }
        }

        return _script;
	}

    /// <summary>
    /// Walks the command list once, in order, to number commands and fill in every jump. LineNumber
    /// is the one-based position, AdjustedLineNumber counts only the non-hidden commands before it,
    /// and all destinations are given in adjusted numbers. else, else if, end of while, break and
    /// continue each cause an extra command with code "112" to be inserted into the list, which
    /// shifts later positions. Errors are added to Exceptions rather than thrown out of the method.
    /// </summary>
    void finaliseJumps()
    {
        // whileStack holds every open if, else if, else or while, the block the next end must
        // close; breakStack holds only open whiles, for break and continue; nextStack holds one
        // list per open while of break commands awaiting the loop exit; ifStack holds one list per
        // open if of commands that must jump to its end.
        Stack ifStack = new Stack();
        Stack whileStack = new Stack();
        Stack breakStack = new Stack();
        Stack nextStack = new Stack();
        // goLabels holds labels already passed; goStub holds goto and gosub labels met before
        // their label, resolved when that label appears.
        ArrayList goStub = new ArrayList();
        ArrayList goLabels = new ArrayList();

        // Counts inserted commands so error line numbers map back to the source: a command with
        // LineNumber 7 after one insertion reports 7 - 1 - 1 = 5, its zero-based source index.
        int adjustment = 0;
        try {
            int adjustedLineCount = 0;
            // The loop bound re-reads Commands.Count on each pass, so commands inserted during the
            // walk are visited as well.
            for (int lineNumber = 1; lineNumber <= _script.Commands.Count; lineNumber++) {
                ScriptCommand cmd = _script.Commands[lineNumber - 1] as ScriptCommand;
                // Hidden commands share the adjusted number of the next visible command, because
                // the counter only moves on visible ones.
                cmd.AdjustedLineNumber = adjustedLineCount;
                cmd.LineNumber = lineNumber;

                if (cmd.Type != ScriptCommand.CommandType.HiddenCommand) {
                    adjustedLineCount++;
                }

                JumpPoint jmp = null;
                // Jump points are read from the return slot. A commented jump command only gets
                // its code bits, with no destination, and the loop moves straight on, so it opens
                // no block.
                if (cmd.RetVar != null && cmd.RetVar.Type == Parameter.ParamType.JumpPoint)
                    jmp = cmd.RetVar as JumpPoint;
                  else if (cmd.CommandCode == ScriptCommandHidden.CMD_COMMENTED_COMMAND) {
                    ScriptCommand c = (cmd as ScriptCommandHidden).CommentedCommand;
                    if (c != null && c.RetVar != null && c.RetVar.Type == Parameter.ParamType.JumpPoint) {
                        JumpPoint j = c.RetVar as JumpPoint;
                        // The jump word starts with the top 32 bits set; each jump kind ORs a
                        // small code into the low byte and a mask into bits 29 to 31. For "if":
                        // 0xffffffff00000000 | 0x3 | 0xa0000000 = 0xffffffffa0000003.
                        ulong op = 0xffffffff00000000L;
                        if (j.JumpCommand == "if") {
                            op |= 0x3;
                            op |= (0xa0000000);
                        } else if (j.JumpCommand == "if not") {
                            op |= 0x4;
                            op |= (0xe0000000);
                        } else if (j.JumpCommand == "else if") {
                            op |= 0x5;
                            op |= (0xa0000000);
                        } else if (j.JumpCommand == "else if not") {
                            op |= 0x6;
                            op |= (0xe0000000);
                        } else if (j.JumpCommand == "skip if") {
                            op |= 0x7;
                            op |= (0xe0000000);
                        } else if (j.JumpCommand == "skip if not") {
                            op |= 0x8;
                            op |= (0xa0000000);
                        } else if (j.JumpCommand == "do if") {
                            op |= 0x8;
                            op |= (0xa0000000);
                        } else if (j.JumpCommand == "while") {
                            op |= 0x9;
                            op |= (0xa0000000);
                        } else if (j.JumpCommand == "while not") {
                            op |= 0xa;
                            op |= (0xe0000000);
                        } else if (j.JumpCommand == "START") {
                            op |= 0x2;
                            op |= (0x80000000);
                        }

                        // The unchecked cast keeps the bit pattern while storing it as a negative
                        // long.
                        j.JumpData = unchecked((long)op);
                        continue;
                    }
                }
                if (jmp != null) {
                    // Same encoding as the commented case; a destination, once known, is ORed in
                    // shifted left by 8 bits, above the low code byte.
                    ulong op = 0xffffffff00000000L;
                    uint jmpDest = 0;

                    if (jmp.JumpCommand == "if") {
                        op |= 0x3;
                        op |= (0xa0000000);
                    } else if (jmp.JumpCommand == "if not") {
                        op |= 0x4;
                        op |= (0xe0000000);
                    } else if (jmp.JumpCommand == "else if") {
                        op |= 0x5;
                        op |= (0xa0000000);
                    } else if (jmp.JumpCommand == "else if not") {
                        op |= 0x6;
                        op |= (0xe0000000);
                    } else if (jmp.JumpCommand == "skip if") {
                        op |= 0x7;
                        op |= (0xe0000000);
                    } else if (jmp.JumpCommand == "skip if not") {
                        op |= 0x8;
                        op |= (0xa0000000);
                    } else if (jmp.JumpCommand == "do if") {
                        op |= 0x8;
                        op |= (0xa0000000);
                    } else if (jmp.JumpCommand == "while") {
                        op |= 0x9;
                        op |= (0xa0000000);
                    } else if (jmp.JumpCommand == "while not") {
                        op |= 0xa;
                        op |= (0xe0000000);
                    } else if (jmp.JumpCommand == "START") {
                        op |= 0x2;
                        op |= (0x80000000);
                    }

                    // A while opens a loop on all three loop stacks at once, with an empty list to
                    // collect its breaks.
                    if (jmp.JumpCommand == "while" || jmp.JumpCommand == "while not") {
                        whileStack.Push(cmd);
                        breakStack.Push(cmd);
                        nextStack.Push(new ArrayList());
                    } else if (jmp.JumpCommand == "if" || jmp.JumpCommand == "if not") {
                        // An if opens a new list for the commands its else if lines will insert,
                        // and becomes the block that its else, else if or end closes.
                        ifStack.Push(new ArrayList());
                        whileStack.Push(cmd);
                    } else if (jmp.JumpCommand == "skip if" || jmp.JumpCommand == "skip if not" || jmp.JumpCommand == "do if") {
                        // Skip forms jump a fixed distance. The counter has already moved past
                        // this command, so adjustedLineCount + 1 is two slots on: a visible skip
                        // if at adjusted 4 gets destination 6, ORed in as 0x600.
                        jmp.JumpDestination = (adjustedLineCount + 1);
                        jmpDest = (uint)(adjustedLineCount + 1);
                        jmpDest <<= 8;
                        op |= jmpDest;
                    } else if (jmp.JumpCommand == "else if" || jmp.JumpCommand == "else if not") {
                        // An else if closes the block on top, which must be an if or else if, and
                        // aims that block's jump at the else if itself. Example: an else if met at
                        // adjusted 9 gives the previous jump destination 10; the inserted command
                        // takes slot 9 and the else if moves to slot 10.
                        if (whileStack.Count == 0)
                            throw new XSE_ParseException("Error during jump finalising - 'else if' detected with no corresponding if.", (cmd.LineNumber - adjustment - 1));
                        ScriptCommand temp = whileStack.Pop() as ScriptCommand;
                        JumpPoint jmp2 = temp.RetVar as JumpPoint;
                        if (jmp2.JumpCommand == "while" || jmp2.JumpCommand == "while not")
                            throw new XSE_ParseException("Error: 'while' found but expected an if/if not/else if.", (cmd.LineNumber - adjustment - 1));
                        jmp2.JumpDestination = (adjustedLineCount);
                        // The closed block's opcode was stored when it was visited; here only its
                        // destination is ORed in.
                        jmpDest = (uint)(jmp2.JumpDestination << 8);
                        jmp2.JumpData |= jmpDest;

                        ScriptCommand cmd2 = new ScriptCommand("112", (adjustedLineCount - 1), _xdata);
                        cmd2.LineNumber = lineNumber;
                        adjustment++;

                        // Inserting at lineNumber - 1 puts the new command before the else if;
                        // bumping lineNumber keeps the loop from visiting the else if a second
                        // time.
                        _script.Commands.Insert(lineNumber - 1, cmd2);
                        lineNumber++;
                        adjustedLineCount++;
                        cmd.AdjustedLineNumber += 1;

                        // The inserted command joins the current if chain's list and gets its jump
                        // to the chain's end when the end arrives. Peek throws
                        // InvalidOperationException when no list is open, which the catch below
                        // turns into an error entry.
                        ArrayList ary = ifStack.Peek() as ArrayList;
                        ary.Add(cmd2);

                        // The else if now becomes the open block for the next else, else if or
                        // end.
                        whileStack.Push(cmd);
                    }

                    // Stores the opcode. An if, if not, while or else if still lacks its
                    // destination, which a later else, else if or end ORs in.
                    jmp.JumpData = unchecked((long)op);
                } else if (cmd.CommandCode == ScriptCommandHidden.CMD_END) {
                    // end
                    if (whileStack.Count == 0)
                        throw new XSE_ParseException("Error during jump finalising - 'end' detected with no corresponding while/if.", (cmd.LineNumber - adjustment - 1));
                    // The block closed is whatever is on top of whileStack; a popped else marker
                    // has no JumpPoint in its return slot, so jmp2 is null for it.
                    ScriptCommand temp = whileStack.Pop() as ScriptCommand;
                    JumpPoint jmp2 = temp.RetVar as JumpPoint;

                    if (jmp2 != null) {
                        if (jmp2.JumpCommand == "while" || jmp2.JumpCommand == "while not") {
                            // Closing a while: a command carrying a "jump_endwhile" label back to
                            // the while's adjusted line is inserted right after the end and takes
                            // the end's adjusted slot. The while's own jump and every break in the
                            // loop get adjustedLineCount + 1, the slot after that command.
                            // Example: end at adjusted 20 gives the loop-back command slot 20 and
                            // the exit destination 21.
                            ScriptCommand cmd2 = new ScriptCommand("112", adjustedLineCount, _xdata);
                            adjustment++;

                            cmd2.addParameterFromCodearray(new Label("jump_endwhile", temp.AdjustedLineNumber));
                            cmd2.LineNumber = lineNumber;
                            _script.Commands.Insert(lineNumber, cmd2);

                            // The while leaves breakStack here and its break list leaves nextStack
                            // next, keeping the two stacks in step.
                            breakStack.Pop();
                            if (nextStack.Count > 0) {
                                ArrayList breaks = nextStack.Pop() as ArrayList;
                                foreach (ScriptCommand breakCmd in breaks) {
                                    JumpPoint jmp5 = breakCmd.RetVar as JumpPoint;
                                    // A break's inserted command has no jump yet, so it gets a new
                                    // hiddengoto whose destination is ORed in unshifted; an
                                    // existing jump point gets it shifted by 8 as elsewhere.
                                    // Example: destination 21 adds 21 in the first case and 0x1500
                                    // in the second.
                                    if (jmp5 == null) {
                                        jmp5 = new JumpPoint("hiddengoto");
                                        jmp5.JumpDestination = adjustedLineCount + 1;
                                        jmp5.JumpData |= (uint)(adjustedLineCount + 1);
                                        breakCmd.addParameterFromCodearray(jmp5);
                                    } else {
                                        jmp5.JumpDestination = adjustedLineCount + 1;
                                        jmp5.JumpData |= (uint)((adjustedLineCount + 1) << 8);
                                    }
                                }
                            }

                            jmp2.JumpDestination = (adjustedLineCount + 1);
                            jmp2.JumpData |= (uint)((adjustedLineCount + 1) << 8);
                            cmd.AdjustedLineNumber += 1;
                            // Skips the if-chain handling below, which applies only to if blocks.
                            continue;
                        }
                    }
                    // Every command inserted before an else if of this chain gets a hiddengoto to
                    // adjustedLineCount, the slot of the next visible command after the end, so
                    // finishing any branch leaves the chain.
                    if (ifStack.Count > 0) {
                        ArrayList ary = ifStack.Pop() as ArrayList;
                        foreach (ScriptCommand c in ary) {
                            JumpPoint jmp3 = new JumpPoint("hiddengoto");
                            jmp3.JumpDestination = adjustedLineCount;
                            jmp3.JumpData |= (uint)adjustedLineCount;
                            c.addParameterFromCodearray(jmp3);
                        }
                    }
                    // A null jmp2 means the closed block was an else: its inserted command gets a
                    // hiddengoto to the same place. An if or else if gets its false-branch
                    // destination instead, shifted by 8.
                    if (jmp2 == null) {
                        jmp2 = new JumpPoint("hiddengoto");
                        temp.addParameterFromCodearray(jmp2);
                        temp.RetVar = jmp2;
                        jmp2.JumpDestination = (adjustedLineCount);
                        jmp2.JumpData |= (uint)adjustedLineCount;
                    } else {
                        jmp2.JumpDestination = (adjustedLineCount);
                        jmp2.JumpData |= (uint)(adjustedLineCount << 8);
                    }
                } else if (cmd.CommandCode == ScriptCommandHidden.CMD_ELSE) {
                    // else
                    if (whileStack.Count == 0)
                        throw new XSE_ParseException("Error during jump finalising - 'else' detected with no corresponding if.", (cmd.LineNumber - adjustment - 1));
                    // else closes the open if or else if; a while on top is an error.
                    ScriptCommand temp = whileStack.Pop() as ScriptCommand;
                    JumpPoint jmp2 = temp.RetVar as JumpPoint;
                    if (jmp2.JumpCommand == "while" || jmp2.JumpCommand == "while not")
                        throw new XSE_ParseException("Error: 'while' found but expected an if/if not/else if.", (cmd.LineNumber - adjustment - 1));
                    // The command inserted after the else takes its adjusted slot and becomes the
                    // block the matching end closes, which gives it a hiddengoto past the else
                    // branch. The closed if jumps to adjustedLineCount + 1, the first command of
                    // the else branch. Example: else at adjusted 15 gives the inserted command 15
                    // and the if destination 16.
                    ScriptCommand cmd2 = new ScriptCommand("112", adjustedLineCount, _xdata);
                    adjustment++;

                    cmd2.LineNumber = lineNumber;
                    _script.Commands.Insert(lineNumber, cmd2);

                    whileStack.Push(cmd2);
                    jmp2.JumpDestination = (adjustedLineCount + 1);
                    jmp2.JumpData |= (uint)((adjustedLineCount + 1) << 8);
                    cmd.AdjustedLineNumber += 1;
                } else if (cmd.CommandCode == ScriptCommandHidden.CMD_CONTINUE) {
                    // continue
                    if (whileStack.Count == 0)
                        throw new XSE_ParseException("Error during jump finalising - 'continue' detected with no corresponding while.", (cmd.LineNumber - adjustment - 1));
                    // continue targets the innermost while even when ifs are open inside it; Peek
                    // on an empty breakStack throws InvalidOperationException, which the catch
                    // handles.
                    ScriptCommand temp = breakStack.Peek() as ScriptCommand;
                    ScriptCommand cmd2 = new ScriptCommand("112", adjustedLineCount, _xdata);
                    adjustment++;

                    // The label carries the while's adjusted line, so the inserted command leads
                    // back to the loop test.
                    cmd2.addParameterFromCodearray(new Label("jump_continue", temp.AdjustedLineNumber));
                    cmd2.LineNumber = lineNumber;
                    _script.Commands.Insert(lineNumber, cmd2);

                    cmd.AdjustedLineNumber += 1;
                } else if (cmd.CommandCode == ScriptCommandHidden.CMD_BREAK) {
                    // break
                    if (whileStack.Count == 0)
                        throw new XSE_ParseException("Error during jump finalising - 'break' detected with no corresponding while.", (cmd.LineNumber - adjustment - 1));
                    ScriptCommand temp = breakStack.Peek() as ScriptCommand;
                    // The inserted command stays without a jump until the end that closes the
                    // innermost loop fills it in through nextStack.
                    ScriptCommand cmd2 = new ScriptCommand("112", adjustedLineCount, _xdata);
                    adjustment++;

                    cmd2.LineNumber = lineNumber;
                    _script.Commands.Insert(lineNumber, cmd2);

                    ArrayList breaks = nextStack.Peek() as ArrayList;
                    breaks.Add(cmd2);

                    cmd.AdjustedLineNumber += 1;
                } else if (cmd.CommandCode == "100") {
                    // A label already passed gives its adjusted number at once; otherwise the
                    // Label, still at -1 from parseLine, waits in goStub for its definition.
                    Label l = cmd.Parameters[0] as Label;
                    foreach (Label label in goLabels) {
                        if (label.Name == l.Name) {
                            l.AdjustedLineNumber = label.AdjustedLineNumber;
                            break;
                        }
                    }
                    if (l.AdjustedLineNumber == -1)
                        goStub.Add(l);
                } else if (cmd.CommandCode == "1167") {
                    // Same resolution for the command that parseLine builds for gosub lines.
                    Label l = cmd.Parameters[0] as Label;
                    foreach (Label label in goLabels) {
                        if (label.Name == l.Name) {
                            l.AdjustedLineNumber = label.AdjustedLineNumber;
                            break;
                        }
                    }
                    if (l.AdjustedLineNumber == -1)
                        goStub.Add(l);
                } else if (cmd.CommandCode == "1168") {
                } else if (cmd.CommandCode == "101") {
                    // adjustedLineCount - 1 equals this command's own adjusted number when it
                    // counted as visible. Every waiting goto or gosub with the same name takes
                    // this number, however many there are.
                    Label l = cmd.Parameters[0] as Label;
                    l.AdjustedLineNumber = adjustedLineCount - 1;
                    l.LineNumber = lineNumber;
                    goLabels.Add(l);

                    foreach (Label label in goStub) {
                        if (label.Name == l.Name) {
                            label.AdjustedLineNumber = adjustedLineCount - 1;
                        }
                    }
                }
            }

            // After the walk, leftover entries mean unbalanced blocks. Each check records one
            // error and returns, so at most one block error is reported, and label errors appear
            // only when every stack is empty.
            if (breakStack.Count > 0) {
                Exception e = new Exception("Error during jump finalising - there are whiles remaining without corresponding ends. Check that all whiles have corresponding ends.");
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(e);
                return;
            }
            if (nextStack.Count > 0) {
                Exception e = new Exception("Error during jump finalising - there are breaks remaining that do not corresponding to any while loops. Check that all breaks are within while loops.");
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(e);
                return;
            }

            if (whileStack.Count > 0) {
                Exception e = new Exception("Error during jump finalising - there are jumps remaining without destinations. Check that all if/whiles/gotos etc have corresponding ends/labels etc.");
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(e);
                return;
            }

            if (ifStack.Count > 0) {
                Exception e = new Exception("Error during jump finalising - there are else ifs remaining without destinations. Check that all if/whiles/gotos etc have corresponding ends/labels etc.");
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(e);
                return;
            }

            // One error per goto or gosub reference whose label never appeared.
            if (goStub.Count > 0) {
                foreach (Label l in goStub) {
                    if (l.AdjustedLineNumber == -1) {
                        Exception e = new Exception ("Error during jump finalising - Label \"" + l.Name + "\" does not exist.");
                        Logger.LogError(e, "Error during jump finalising");
                        Exceptions.Add(e);
                    }
                }
            }
        } catch (Exception e) {
            // Parse exceptions keep their own text and line. Other failures, such as
            // InvalidOperationException from Pop or Peek on an empty Stack, are replaced by the
            // first summary that matches the state the stacks were left in.
            if (e is XSE_ParseException) {
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(e);
            } else if (breakStack.Count > 0) {
                Exception e2 = new Exception("Error during jump finalising - there are whiles remaining without corresponding ends. Check that all whiles have corresponding ends.");
                Logger.LogError(e2, "Error during jump finalising");
                Exceptions.Add(e2);
            } else if (nextStack.Count > 0) {
                Exception e2 = new Exception("Error during jump finalising - there are breaks remaining that do not corresponding to any while loops. Check that all breaks are within while loops.");
                Logger.LogError(e2, "Error during jump finalising");
                Exceptions.Add(e2);
            } else if (whileStack.Count > 0) {
                Exception e2 = new Exception("Error during jump finalising - there are jumps remaining without destinations. Check that all if/whiles/gotos etc have corresponding ends/labels etc.");
                Logger.LogError(e2, "Error during jump finalising");
                Exceptions.Add(e2);
            } else if (ifStack.Count > 0) {
                Exception e2 = new Exception("Error during jump finalising - there are else ifs remaining without destinations. Check that all if/whiles/gotos etc have corresponding ends/labels etc.");
                Logger.LogError(e2, "Error during jump finalising");
                Exceptions.Add(e2);
            } else if (goStub.Count > 0) {
                foreach (Label l in goStub) {
                    if (l.AdjustedLineNumber == -1) {
                        Exception e2 = new Exception ("Error during jump finalising - Label \"" + l.Name + "\" does not exist.");
                        Logger.LogError(e2, "Error during jump finalising");
                        Exceptions.Add(e2);
                    }
                }
            } else if (e is InvalidOperationException) {
                // Reached only when every stack and goStub is empty, so a generic stack message is
                // recorded instead of the raw exception.
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(new Exception("Stack error during jump finalisation - check that all ifs/whiles have corresponding ends and vice versa"));
            } else {
                Logger.LogError(e, "Error during jump finalising");
                Exceptions.Add(e);
            }
        }
    }

    /// <summary>
    /// Turns one trimmed line into a command. Blank lines, comments, labels, goto, gosub, end,
    /// else, continue and break are recognised by their text; anything else is split into parameter
    /// tokens and leftover command words, which parseCommand matches. Afterwards variable reads are
    /// counted and checked against assignment.
    /// </summary>
    ScriptCommand parseLine(string cmdString)
    {
        // A blank line still yields a command, so each line that compiles adds one entry to the
        // command list.
        if (cmdString.Length == 0) {
            ScriptCommandHidden cmd = new ScriptCommandHidden(ScriptCommandHidden.CMD_NULLOP, _xdata);
            return cmd;
        }
        else if (cmdString[0] == '*') {
            // The text after '*' is compiled as code first; if that throws it becomes comment
            // text. Example: "* $a = 1" becomes a commented command, while "* check this" fails as
            // an unknown command and becomes a comment.
            string comment = cmdString.Substring(1).Trim();
            if (!_inComment) {
                _inComment = true;
                ScriptCommand cmd;
                try {
                    cmd = parseLine(comment);
                } catch {
                    cmd = null;
                }
                // A command that comes back as a null-op is also kept as plain comment text.
                if (cmd == null || cmd.CommandCode == ScriptCommandHidden.CMD_NULLOP) {           // no code found - must be comment
                    ScriptCommandHidden cmd2 = new ScriptCommandHidden(ScriptCommandHidden.CMD_COMMENT, _xdata);
                    cmd2.addParameterFromCodearray(new Placeholder(Placeholder.PlaceholderType.Comment, comment));

                    if (comment.IndexOf("&") >= 0 || comment.IndexOf("<") >= 0 || comment.IndexOf(">") >= 0) {
                        _warnings.Add("Comment on line " + (_lineNumber + 1) + " contains XML symbols such as &, < or >. X3 cannot handle" +
                            " these symbols properly so it is recommended that you avoid using them.");
                    }
                    _inComment = false;
                    return cmd2;
                }
                else {
                    ScriptCommandHidden t = new ScriptCommandHidden(ScriptCommandHidden.CMD_COMMENTED_COMMAND, _xdata);
                    t.CommentedCommand = cmd;

                    _inComment = false;

                    return t;
                }
            } else {
                // A second '*' inside comment text returns null, which the outer call stores as
                // comment text: "** note" becomes a comment reading "* note".
                return null;
            }
        } else if (cmdString.EndsWith(":") && cmdString.IndexOf("call script") == -1 && cmdString.IndexOfAny(new char[] { '=', '-', '[', '$' } ) == -1) {
            // Label lines end in ':' and contain none of "call script", '=', '-', '[' or '$'.
            // Example: "loop:" defines label "loop".
            ScriptCommand cmd = new ScriptCommand("101", _xdata);
            // Adjusted line -1 marks the label as not yet placed; finaliseJumps sets it.
            Label l = new Label(cmdString.Substring(0, cmdString.Length-1), -1);

            // The duplicate check also covers labels inside comments, since commented text is
            // re-parsed through this same branch and recorded in _labels.
            if (_labels.ContainsKey(l.Name))
                throw new XSE_ParseException("Duplicate label found: " + l.Name + " already exists on line " + _labels[l.Name].ToString() + ".", _lineNumber);

            cmd.addParameterFromCodearray(l);
            _labels.Add(l.Name, _lineNumber + 1);
            return cmd;
        } else if (cmdString.StartsWith("goto label")) {
            // The label name is the third space-separated word: "goto label start" gives "start".
            // Fewer words throw IndexOutOfRangeException, which parse records as the line's error.
            ScriptCommand cmd = new ScriptCommand("100", _xdata);
            string[] parts = cmdString.Split(' ');
            cmd.addParameterFromCodearray(new Label(parts[2], -1));
            return cmd;
        } else if (cmdString == "end") {
            ScriptCommand cmd = new ScriptCommandHidden(ScriptCommandHidden.CMD_END, _xdata);
            return cmd;
        } else if (cmdString.StartsWith("gosub")) {
            // Here the label name is the second space-separated word.
            ScriptCommand cmd = new ScriptCommand("1167", _xdata);
            string[] parts = cmdString.Split(' ');
            cmd.addParameterFromCodearray(new Label(parts[1], -1));
            return cmd;
        } else if (cmdString == "else") {
            ScriptCommand cmd = new ScriptCommandHidden(ScriptCommandHidden.CMD_ELSE, _xdata);
            return cmd;
        } else if (cmdString == "continue") {
            ScriptCommand cmd = new ScriptCommandHidden(ScriptCommandHidden.CMD_CONTINUE, _xdata);
            return cmd;
        } else if (cmdString == "break") {
            ScriptCommand cmd = new ScriptCommandHidden(ScriptCommandHidden.CMD_BREAK, _xdata);
            return cmd;
        }

        // Puts a space between a symbol and a following number so that _rex_variables, whose
        // number forms need leading whitespace, sees it; Replace swaps every copy of the matched
        // text. Example: "$x=-3" becomes "$x= -3".
        Regex rex = new Regex(@"([^\d\w-.{'\s])(-?\d+)");
        MatchCollection matches = rex.Matches(cmdString);
        foreach (Match m in matches) {
            string s = m.Value;
            string data = m.Groups[1].Value;
            string number = m.Groups[2].Value;
            string output = data + " " + number;
            cmdString = cmdString.Replace(s, output);
        }

        // extract variables
        MatchCollection variables = _rex_variables.Matches(cmdString);

        // extract the command text and remaining line text
        string remainingLine = _rex_variables.Replace(cmdString, "");

        // now extract the parameters in order
        ArrayList parameters = parseParameters(variables);

        // Command words are the leftover text with spaces, tabs, '@' and commas removed. Example:
        // "$s = [THIS] -> get sector" leaves "=->getsector", and the leading '=' marks an
        // assignment in parseCommand.
        StringBuilder commandText = new StringBuilder();
        for (int i = 0; i < remainingLine.Length; i++) {
            char c = remainingLine[i];
            if (c == ' ' || c == '\t' || c == '@' || c == ',')
                continue;

            commandText.Append(c);
        }

        // match the command text to a command
        Regex rex2 = new Regex("@");
        // With '@' gone and the text trimmed, "@ if ..." is matched against the jump prefixes as
        // "if ...".
        remainingLine = rex2.Replace(remainingLine, "").Trim();
        cmdString = rex2.Replace(cmdString, "").Trim();
        ScriptCommand parsedCmd = parseCommand(commandText.ToString(), remainingLine, parameters);

        if (parsedCmd == null)
        {
            throw new XSE_ParseException("Unknown command: " + _currentLine, _lineNumber);
        }

        // For call-script commands the passed values sit in ActualParameters and are checked
        // there; slot 2 of Parameters is checked as well. A call's return variable is added to
        // _variableChecker, so it is never reported as unassigned afterwards.
        if (parsedCmd is ScriptCommandCall) {
            ScriptCommandCall call = parsedCmd as ScriptCommandCall;

            foreach (Parameter p in call.ActualParameters) {
                if (p is Variable) {
                    Variable v = (p as Variable);
                    v.uses++;
                    if (!_variableChecker.Contains(v.Name) && !_inComment && v.declarationLine == -1 && v.Argument == null )
                        Warnings.Add("Variable " + v.Name + " is being used on line " + (_lineNumber+1) + " before being assigned to.");
                }
            }
            Parameter p2 = call.Parameters[2] as Parameter;
            if (p2 is Variable) {
                Variable v = (p2 as Variable);
                v.uses++;
                if (!_variableChecker.Contains(v.Name) && !_inComment && v.declarationLine == -1 && v.Argument == null )
                    Warnings.Add("Variable " + v.Name + " is being used on line " + (_lineNumber+1) + " before being assigned to.");
            }

            if (parsedCmd.RetVar != null && parsedCmd.RetVar is RetVar) {
                _variableChecker.Add((parsedCmd.RetVar as RetVar).Name);
            }
        } else {
            // For other commands every variable read counts as a use. A variable with no
            // declaration line (-1) that is not an argument warns once, then is set to -2 so later
            // reads stay quiet.
            foreach (Parameter p in parsedCmd.Parameters) {
                if (p is Variable) {
                    Variable v = (p as Variable);
                    v.uses++;
                    if (!_variableChecker.Contains(v.Name) && !_inComment && v.declarationLine == -1 && v.Argument == null ) {
                        Warnings.Add("Variable " + v.Name + " is being used on line " + (_lineNumber+1) + " before being assigned to.");
                        v.declarationLine = -2;
                    }
                    // A variable whose declaration line is this same one-based line is reported as
                    // read before being assigned.
                    if (!_inComment && v.declarationLine == _lineNumber+1 && v.Argument == null )
                        Warnings.Add("Variable " + v.Name + " is being used on line " + (_lineNumber+1) + " before being assigned to.");
                }
            }
        }

        // return the command that we've just built
        return parsedCmd;
	}

	/// <summary>
	/// Attempts to parse a command given the command chunk (can either be text representation
	/// or numeric representation), the rest of the trimmed and clean command line and a list of
	/// parameters that have been extracted from the remainder of the line.
	/// </summary>
	/// <param name="commandKey">The command text or numeric representation of the command (normally code values such as "22" are attached to the end of lines).
	/// Should not be null or empty and should not contain any parameter code.</param>
	/// <param name="remainingLine">The rest of the command line.</param>
	/// <param name="parameters">A list of parameters that were extracted from the X3 script command.</param>
	/// <returns>A parsed command that can be added to a <c>Script</c> object.</returns>
	private ScriptCommand parseCommand(string commandKey, string remainingLine, ArrayList parameters)
	{
        // Keys beginning with "=", "inc" or "dec" are the assignment forms; only these may carry a
        // return variable without error.
        if (commandKey.StartsWith("=") || commandKey.StartsWith("inc") || commandKey.StartsWith("dec"))
            return parseCommand(commandKey, remainingLine, parameters, true);

        return parseCommand(commandKey, remainingLine, parameters, false);
	}

	/// <summary>
	/// Attempts to parse a command given the command chunk (can either be text representation
	/// or numeric representation), the rest of the trimmed and clean command line and a list of
	/// parameters that have been extracted from the remainder of the line.
	/// </summary>
	/// <param name="commandKey">The command text or numeric representation of the command (normally code values such as "22" are attached to the end of lines).
	/// Should not be null or empty and should not contain any parameter code.</param>
	/// <param name="remainingLine">The rest of the command line.</param>
	/// <param name="parameters">A list of parameters that were extracted from the X3 script command.</param>
	/// <param name="isAssignment">Set to true if an assignment-style command is present (=, inc, dec)</param>
	/// <returns>A parsed command that can be added to a <c>Script</c> object.</returns>
	private ScriptCommand parseCommand(string commandKey, string remainingLine, ArrayList parameters, bool isAssignment)
	{
		ScriptCommand cmd = null;

        // Random value and get index forms are rewritten first so that both the key and the
        // parameter count match a CommandKeys entry.
        commandKey = fixTrickyCommands(commandKey, remainingLine, parameters);

        // do fix for x2 "=keyword" entries: insert a placeholder as the first parameter
        if (remainingLine.Length > 0 && remainingLine[0] == '=') {
            // A line whose remaining text starts with '=' has no return variable in front, so a
            // Variable with id "0" and an empty name fills the return slot. Example: "$s = [THIS]
            // ..." also leaves text starting with '=', but its first parameter is $s and the line
            // begins with "$s", so nothing is inserted.
            bool prepend = false;
            if (parameters.Count > 0) {
                Parameter param = parameters[0] as Parameter;
                if (param.Type == Parameter.ParamType.Variable) {
                    Variable v = param as Variable;
                    string line = _currentLine.Trim();
                    if (line[0] == '*')
                        line = line.Substring(1).Trim();
                    if (line[0] == '@')
                        line = line.Substring(1).Trim();

                    // When the first parameter is a variable with an empty name, as the
                    // placeholder inserted here, prepend stays false, so the recursive call below
                    // with the '=' stripped adds no second placeholder.
                    if (!line.StartsWith("$"+v.Name) && v.Name != "")
                        prepend = true;
                } else {
                    prepend = true;
                }
            } else {
                prepend = true;
            }

            if (prepend) {
                parameters.Insert(0, new Variable("0", ""));
            }
        }

        // A0=B format
        if (_xdata.CommandKeys.ContainsKey(commandKey)) {
            // A direct hit in CommandKeys; parameterCodes holds one entry more than the number of
            // parameters the command takes.
            string cmdId = _xdata.CommandKeys[commandKey.ToString()];
			cmd = new ScriptCommand(cmdId, _xdata);
			
			// now we need to add the parameters in one-by-one
			
			string[] parameterCodes = _xdata.CommandParams[cmdId.ToString()] as string[];

			// The count must match exactly: a definition with 4 codes needs 3 parameters, and 2 or
			// 4 throw.
			if (parameters.Count < parameterCodes.Length - 1) {
                throw new XSE_ParseException("Ill-formed command - some parts are missing (should be " +(parameterCodes.Length - 1)+ " parts - check return var etc)" , _lineNumber);
			}

			if (parameters.Count > parameterCodes.Length - 1) {
                throw new XSE_ParseException("Ill-formed command - many parts present (should be " + (parameterCodes.Length - 1) + " parts)", _lineNumber);
			}
			
			int i = 0;
			foreach (Parameter curParam in parameters) {
				i++;
				try {
					// Parameters are added in order; a non-empty warning is kept with the
					// one-based line, and a failure is rethrown with the one-based parameter
					// number.
					string warning = cmd.addParameterFromText(curParam);
					if (warning != "")
                        _warnings.Add(warning + " (line " + (_lineNumber+1) + ")");
				} catch (Exception e) {
					throw new XSE_ParseException(e.Message + " (parameter #" + i + ")", _lineNumber);
				}
			}
			
			// do checks - in the case of a RetVar, we need to modify the ScriptVariable returned by
			// that object to make it correct, by setting the line number

			if (cmd.RetVar != null) {
				// The return variable gets this line as its declaration line unless it already has
				// a positive one, so -1 and -2 are overwritten here, unlike in parseExpression. A
				// return variable when isAssignment is false is an error.
				RetVar retvar = cmd.RetVar as RetVar;
                
				if (retvar.variable.declarationLine <= 0)
					retvar.variable.declarationLine = _lineNumber+1;

				if (!isAssignment)
					throw new XSE_ParseException("Assignment statements must have an =", _lineNumber);
			}

			return cmd;
		} else if (commandKey.Length > 0 && commandKey[0] == '=') {
            // An unknown key starting with '=': call-script keys go to parseCallCommand, and other
            // keys are retried without the '=' but still as assignments.
            if (commandKey.StartsWith("=->callscript:")) {
                cmd = parseCallCommand(parameters);
                if (cmd.RetVar != null)
                {
                    RetVar retvar = cmd.RetVar as RetVar;
                    // On these paths only a declaration line of exactly 0 is replaced.
                    if (retvar.variable.declarationLine == 0)
                        retvar.variable.declarationLine = _lineNumber + 1;
                }
                return cmd;
            }

            commandKey = commandKey.Substring(1);
            cmd = parseCommand(commandKey, remainingLine, parameters, true);

            if (cmd.RetVar != null)
            {
                RetVar retvar = cmd.RetVar as RetVar;
                if (retvar.variable.declarationLine == 0)
                    retvar.variable.declarationLine = _lineNumber + 1;
            }
            return cmd;
        }
        else
        {
			// No direct key: look for a jump prefix at the start of the remaining text. The prefix
			// and the single character after it are cut, and text that is only the prefix leaves
			// "".
			string jumpCmd = "";
			bool foundIt = false;
			for (int i=2;i<_jumpCommands.Length;i++)
			{
				string curJump = _jumpCommands[i];
				int jumpSearch = curJump.Length;
				
				if (remainingLine.Length >= jumpSearch && remainingLine.Substring(0, jumpSearch) == curJump)
				{
					if (remainingLine.Length > jumpSearch+1)
						remainingLine = remainingLine.Substring(jumpSearch+1);
					else
						remainingLine = "";
					
					jumpCmd = curJump;
					foundIt = true;
					break;
				}
			}
			
			if (foundIt)
			{
				JumpPoint jmp = new JumpPoint(jumpCmd);
				parameters.Insert(0, jmp);

                // commandKey has no spaces, so the prefix is removed by its space-free length:
                // "skip if" removes "skipif", 6 characters.
                if (commandKey.Length > 0) {
                    Regex spaceMatch = new Regex(@"\s");
                    string jump = spaceMatch.Replace(jumpCmd, "").Trim();

                    // remove first part
                    commandKey = commandKey.Remove(0, jump.Length);
                }

                // For a call after a jump prefix, the JumpPoint replaces the call's return slot.
                if (commandKey.StartsWith("=->callscript:") || commandKey.StartsWith("->callscript:")) {
                    cmd = parseCallCommand(parameters);
                    cmd.RetVar = jmp;
                    return cmd;
                }

                // The key without its prefix is tried first, then the prefix as written (lower
                // case, spaces kept) joined to the key. The JumpPoint inserted at index 0 goes
                // down as a parameter and is then also set as RetVar. If neither key exists, the
                // original line is parsed as a condition.
                if (_xdata.CommandKeys.ContainsKey(commandKey.ToString())) {
                    string cmdId = _xdata.CommandKeys[commandKey.ToString()];
                    cmd = parseCommand(commandKey, remainingLine, parameters);
                    cmd.RetVar = jmp;
                } else if (_xdata.CommandKeys.ContainsKey(jumpCmd.ToLower()+commandKey.ToString())) {
                    string cmdId = _xdata.CommandKeys[jumpCmd.ToLower()+commandKey.ToString()];
                    cmd = parseCommand(jumpCmd.ToLower()+commandKey.ToString(), remainingLine, parameters);
                    cmd.RetVar = jmp;
                } else {
				    cmd = parseConditionalExpression(_currentLine, jumpCmd);
                }
                return cmd;
			}
			else
			{
				// Lines with no key and no jump prefix are parsed as expressions, which must name
				// a return variable.
				cmd = parseExpression(_currentLine);

                // check the return value, perhaps give it a line number if it's not there already
                if (cmd.RetVar != null)
                {
                    RetVar retvar = cmd.RetVar as RetVar;
                    if (retvar.variable.declarationLine == 0)
                        retvar.variable.declarationLine = _lineNumber + 1;
                }

                return cmd;
			}
        }
	}

    /// <summary>
    /// Fixes some of the more tricky XScript commands that take -1 on the end and don't have documented form. This function
    /// just goes through and checks for the commands, adjusts the command key appropriately and removes the -1 from the parameters.
    /// </summary>
    /// <param name="commandKey">Command to fix.</param>
    /// <param name="remainingLine">The rest of the line after the command - used during X3 AP conversion (what a pain!).</param>
    /// <param name="parameters">The parameters of the command - the -1 is removed from this.</param>
    /// <returns>The new command key with the -1 added to the end.</returns>
    private string fixTrickyCommands(string commandKey, string remainingLine, ArrayList parameters)
    {
        // Only keys containing "randomvaluefrom" or "=getindexof" are changed; all others pass
        // through as given.
        if (commandKey.IndexOf("randomvaluefrom") != -1) {  // fix randomvalue commands. There are 4 of them
            // Assignment form: parameters[0] is the return variable and parameters[1] the first
            // bound. A literal bound picks the form by key; otherwise the count decides: 4
            // parameters mean from-to, 3 mean zero-to. The rewritten key has no leading '=', and
            // isAssignment was already set by the caller.
            if (commandKey.StartsWith("=randomvaluefrom")) {
                Parameter p2 = parameters[1] as Parameter;

                // if it's a literal, its the 'zeroto' form
                if (p2.Type == Parameter.ParamType.Literal) {
                    // Example: "$r = random value from zero to 10 - 1" gives key
                    // "=randomvaluefromzeroto-" with parameters $r, 10, 1; the trailing 1 is
                    // dropped and the key becomes "randomvaluefromzeroto-1".
                    if (commandKey == "=randomvaluefromzeroto-") {
                        commandKey = "randomvaluefromzeroto-1";
                        parameters.RemoveAt(2);
                    } else {
                        commandKey = "randomvaluefromto-1";
                        if (parameters.Count < 4)
                            throw new XSE_ParseException("Random number command must have -1 on the end!", _lineNumber);
                        parameters.RemoveAt(3);
                    }
                } else {
                    // if 4 params then it's the full version without -1
                    if (parameters.Count == 4) {
                        commandKey = "randomvaluefromto-1";
                        parameters.RemoveAt(3);
                    } else if (parameters.Count == 3) {
                        commandKey = "randomvaluefromzeroto-1";
                        parameters.RemoveAt(2);
                    } else if (parameters.Count < 3) {
                        throw new XSE_ParseException("Random number command must have -1 on the end!", _lineNumber);
                    }
                }
            } else {
                // need to check every conditional version
                for (int i = 2; i < _jumpCommands.Length; i++) {
                    // Conditional form with no return variable: the first jump prefix, spaces
                    // removed, found at the key's start decides. The zero-to form needs exactly 2
                    // parameters and the from-to form 3; the trailing one is removed, and any
                    // other count throws.
                    string jumpCmd = _jumpCommands[i];
                    Regex spaceMatch = new Regex(@"\s");
                    string jump = spaceMatch.Replace(jumpCmd, "").Trim();

                    if (commandKey.StartsWith(jump + "randomvaluefromzero")) {
                        if (parameters.Count == 2) {
                            commandKey = jump + "randomvaluefromzeroto-1";
                            parameters.RemoveAt(1);
                            break;
                        } else {
                            throw new XSE_ParseException("Random number command must have -1 on the end!", _lineNumber);
                        }
                    } else if (commandKey.StartsWith(jump + "randomvaluefrom")) {
                        if (parameters.Count == 3) {
                            commandKey = jump + "randomvaluefromto-1";
                            parameters.RemoveAt(2);
                            break;
                        } else {
                            throw new XSE_ParseException("Random number command must have -1 on the end!", _lineNumber);
                        }
                    }
                }
            }
        }

        // ==getindexof0 and -1 required
        if (commandKey.IndexOf("=getindexof") != -1 && parameters.Count > 0 && parameters[parameters.Count-1] is Literal) {
            // A trailing literal on a get-index key is always dropped; only the value "1" changes
            // the key, by appending "1". Example: a final literal 0 leaves the key as it was.
            Literal l = parameters[parameters.Count-1] as Literal;
            string value = l.Value;
            if (value == "1" ) {
                commandKey += "1";
            } 
            parameters.Remove(l);
        }

        return commandKey;
    }

    /// <summary>
    /// Special function to convert Call Script to an X3-compatible format, and also look for the script to do
    /// additional checking and produce helpful warnings etc - as much pre-compiling as we can tolerate.
    /// </summary>
    private ScriptCommandCall parseCallCommand(ArrayList parameters) 
    {
        // Parameter 2 must be a Literal holding the script name; parameters from index 3 on are
        // the values passed to the called script.
        Literal scriptNameLiteral = parameters[2] as Literal;
        string scriptName = scriptNameLiteral.Value;
        Decompiler d = new Decompiler(_xdata);
        d.FileName = _filename;
        ArrayList args = null;

        string calledScriptName = "";
        try {
            // Reads the called script's declared arguments; a non-empty calledScriptName means the
            // stored name differs from the file name, which only warns.
            args = d.loadScriptArguments(scriptName, out calledScriptName);

            if (calledScriptName != "")
                _warnings.Add("Called script name does not match actual file name: '" + calledScriptName + "'. File names are case sensitive; otherwise parameter labels may be missing in the X3 script editor (line " + (_lineNumber+1) + ")");
        } catch ( XSE_FileNotFoundException e ) {
            Logger.LogError(e, "Could not find " + scriptName);
            // When the arguments cannot be read, one generic argument is made per passed value, so
            // the count checks below pass and the call is still built, with a warning.
            args = new ArrayList();

            for (int i = 3; i<parameters.Count;i++) {
                args.Add(new ScriptArgument("arg"+(i-2), "Value", "9", ""));
            }

            _warnings.Add("Could not check parameters for call to: " + scriptName + ": file not found. (line " + (_lineNumber + 1) + ")");
        } catch ( Exception e ) {
            args = new ArrayList();

            for (int i = 3; i<parameters.Count;i++) {
                args.Add(new ScriptArgument("arg"+(i-2), "Value", "9", ""));
            }

            _warnings.Add("Could not check parameters for call to: " + scriptName + ": " + e.Message +" (line " + (_lineNumber + 1) + ")");
        }

        string param_list = "";
        {
            for (int i = 0; i < args.Count; i++) {
                ScriptArgument arg = args[i] as ScriptArgument;

                param_list += "\tParameter " + (i + 1).ToString() + ": " + arg.Name + " (" + arg.Description + ")\n";
            }
        }

        // Example: 6 parameters pass 3 values; a called script declaring 2 arguments is an error,
        // one declaring 4 only a warning.
        if (parameters.Count - 3 > args.Count) {
            throw new XSE_ParseException("Calling a script with too many parameters - should be " + args.Count.ToString() + " parameters: \n" + param_list, _lineNumber);
        } else if (parameters.Count - 3 < args.Count) {
            _warnings.Add("Calling a script with too few parameters - should be " + args.Count.ToString() + " parameters: \n" + param_list + "on line " + (_lineNumber+1));
        }

        ScriptCommandCall sc = new ScriptCommandCall(scriptName, _xdata);
        // The call's first three slots: positions 0 and 1 come from the parsed parameters, and
        // position 2 is a script-name placeholder.
        for (int i = 0; i < 3; i++) {
            if (i == 2) {
                string warning = sc.addParameterFromText(new Placeholder(Placeholder.PlaceholderType.ScriptName, scriptName));
                if (warning != "")
                    _warnings.Add(warning + " (line " + (_lineNumber + 1) + ")");
            } else {
                string warning = sc.addParameterFromText(parameters[i] as Parameter);
                if (warning != "")
                    _warnings.Add(warning + " (line " + (_lineNumber + 1) + ")");
            }
        }

        // Passed values pair by position with the declared arguments; the too-many check above
        // ensures args[i - 3] exists.
        for (int i = 3; i<parameters.Count;i++) {
            sc.addActualParameter(parameters[i] as Parameter);
            sc.addFormalParameter(args[i-3] as ScriptArgument);
        }

        return sc;
    }

	/// <summary>
	/// Extracts an expression ("if X operator Y") from an
	/// X3 script.
	/// </summary>
	/// <param name="line">The entire line (e.g. "if X operator Y")</param>
	/// <param name="jumpCmd">The jump command that the line starts with (e.g. "if").</param>
	/// <returns>A command object loaded with the expression within the current line.</returns>
	ScriptCommandExpression parseConditionalExpression(string line, string jumpCmd)
	{

        // The jump text is cut from the start of the original line, and a commented line also
        // loses its first two characters, so "* if $a > 3" and "if $a > 3" both leave "$a > 3".
        if (line[0] == '*') {
            line = line.Substring(jumpCmd.Length + 2);
            line = line.Trim();
        }
        else {
            line = line.Substring(jumpCmd.Length);
            line = line.Trim();
        }
		// Conditions carry no return variable; the JumpPoint takes the return slot instead.
		ScriptCommandExpression cmd = parseExpression(line, true);

		JumpPoint jmp = new JumpPoint(jumpCmd);
		cmd.RetVar = jmp;
		
		return cmd;
	}

	/// <summary>
	/// Given a line (e.g. "$var = sqrt((-40)-5)", parse it 
	/// into a ScriptExpression object that contains a relevant
	/// return variable and expression.
	/// </summary>
	/// <param name="line">The X3 script expression.</param>
	/// <returns>A parsed <c>ScriptCommandExpression</c> object.</returns>
    ScriptCommandExpression parseExpression(string line) { return parseExpression(line, false); }
    ScriptCommandExpression parseExpression(string line, bool fromJump)
	{
		ScriptCommandExpression cmd = new ScriptCommandExpression(_xdata);

		ExpressionParser ep = new ExpressionParser(line, _lineNumber);
		
		List<Token> postfix = null;
		List<Token> infix = null;

        // The parser gives the expression as postfix and infix token lists; with fromJump true no
        // return variable is required.
        ep.Parse(out postfix, out infix, fromJump);

        RetVar rv = null;
        if (!fromJump) {
            if (ep.RetVar == null)
                throw new XSE_ParseException("Error in expression: no return variable!", _lineNumber);

            // The first character, the '$', is dropped. A new name gets the next variable index,
            // but in comment mode it is not registered in the script.
            string retVarName = ep.RetVar.Value.Substring(1);
            Variable v;
            if (_script.variableExists(retVarName))
                v = _script.getVariableFromName(retVarName);
            else {
                v = new Variable(_script.Variables.Count.ToString(), retVarName);
                if (!_inComment)
                    _script.addVariable(v);
            }

            rv = new RetVar(v);
            cmd.RetVar = rv;

            // A declaration line is set only if it is not yet positive and not -2.
            if (v.declarationLine <= 0 && v.declarationLine != -2)
                v.declarationLine = _lineNumber+1;
        }

		convertExpressionParameters(cmd, postfix, infix);
		return cmd;
	}

	/// <summary>
	/// Given a list of matches for a regular expression that find
	/// X3 script parameters, parse the parameters and convert them
	/// into <c>Parameter</c>-derived objects (variables are automatically
	/// converted to <c>Variable</c> objects, constants to <c>Constant</c>
	/// objects etc).
	/// </summary>
	/// <param name="parameterMatches">A list of matches from another regex that matches against parameters (variables, constants, numbers)</param>
	/// <returns>An ArrayList of Parameter objects from the regex matches</returns>
    ArrayList parseParameters(MatchCollection parameterMatches)
	{
		ArrayList result = new ArrayList();
		foreach (Match m in parameterMatches)
		{
			// Matches are trimmed, so number matches lose the space the pattern required and
			// negative numbers start with '-'.
			string match = m.Value.Trim();
			
			if (match[0] == '$')
            {
                // Any underscore in a variable name rejects the whole line.
                if (match.IndexOf("_") >= 0)
                    throw new XSE_ParseException("Cannot include underscores _ in variable names", _lineNumber);

				string varName = match.Substring(1);
				
				Variable v;
				if (!_script.variableExists(varName))
                {
					// A new variable's id is the count of variables already registered, so ids
					// follow first appearance.
					v = new Variable(_script.Variables.Count.ToString(), varName);
                    if (!_inComment)
                        _script.addVariable(v);
                }
				else
                {
					v = _script.getVariableFromName(varName);
                }

				result.Add(v);
			}
            else if (match[0] == '[' && match[match.Length-1] == ']')
            {
				// Brackets are stripped and the name looked up; an unknown name fails the line.
				string constantName = match.Substring(1, match.Length-2);
				
				string cid = _xdata.Constants.GetKey(constantName);
				
				if (cid == null)
					throw new XSE_ParseException("Unrecognised constant: " + match, _lineNumber);

                if (_gameTarget == GameMode.X2)
                    cid = ConvertX2Constants(cid);

				Constant c = new Constant(cid, constantName);
				result.Add(c);
			}
            else if (match[0] == '{') {
                Literal l = resolveLiteral(match);
                if (l == null)
                    throw new XSE_ParseException("Unresolved literal: " + match, _lineNumber);

                result.Add(l);
            }
			else if (match[0] >= '0' && match[0] <= '9')
			{
				try
				{
					// int.Parse checks the range too: "4294967296" fails and is reported as an
					// invalid number.
					int.Parse(match);
				}
				catch (Exception)
				{
					throw new XSE_ParseException("Invalid number: " + match, _lineNumber);
				}

                Literal l = new Literal(match, Literal.DATATYPE_INT);
                result.Add(l);
			}
			else if ((match[0] == ' ' || match[0] == '-') && (match[1] >= '0' && match[1] <= '9'))
			{
                // After trimming, negative numbers arrive here starting with '-' and keep their
                // sign.
                if (match[0] != '-')
                    match = match.Substring(1);
				
				try
				{
					int.Parse(match);
				}
				catch (Exception)
				{
					throw new XSE_ParseException("Invalid number: " + match, _lineNumber);
				}

				Literal l = new Literal(match, Literal.DATATYPE_INT);
				result.Add(l);
			}
			else if (match[0] == '\'' && match[match.Length-1] == '\'')			// a string
			{
				// The outer quotes are removed and \' becomes a plain quote: 'it\'s' gives it's.
				string s = match.Substring(1, match.Length-2);
				s = s.Replace("\\\'", "\'");
				Literal value = new Literal(s, Literal.DATATYPE_STRING);
				result.Add(value);
			}
			else if (match == "null")
			{
				Parameter p = new Parameter(Parameter.ParamType.Null);
				result.Add(p);
			}
			else
			{
				throw new XSE_ParseException("Unrecognised parameter type: " + match, _lineNumber);
			}
		}
		
		return result;

    }

    private Literal resolveLiteral(string param)
    {
        // The braces are stripped and the name tables are tried in a fixed order; the first table
        // that knows the name wins, so a name in several tables takes the earliest table's key and
        // type.
        string match = param.Substring(1, param.Length - 2);

        if (_xdata.RaceNames.NameExists(match)) {
            string dataType = Literal.DATATYPE_RACE;
            string key = _xdata.RaceNames.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.Ships.NameExists(match)) {
            string dataType = Literal.DATATYPE_WARE;
            string key = _xdata.Ships.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.Stations.NameExists(match)) {
            string dataType = Literal.DATATYPE_WARE;
            string key = _xdata.Stations.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.Wares.NameExists(match)) {
            string dataType = Literal.DATATYPE_WARE;
            string key = _xdata.Wares.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.ObjectClasses.NameExists(match)) {
            string dataType = Literal.DATATYPE_OBJCLASS;
            string key = _xdata.ObjectClasses.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.Signals.ContainsValue(match)) {
            // Signals are searched by value; the key of the first entry with a matching value is
            // used, and a key still equal to "0" afterwards counts as not found.
            string dataType = Literal.DATATYPE_OBJCOMMAND;
			string key = "0";
			foreach (string k in _xdata.Signals.Keys) {
				if (_xdata.Signals[k] == match) {
					key = k;
					break;
				}
			}

            if (key == "0")
                throw new XSE_ParseException("Unrecognised signal: " + match, _lineNumber);

            return new Literal(key, match, dataType);
        } else if (_xdata.ObjectCommands.NameExists(match)) {
            string dataType = Literal.DATATYPE_OBJCOMMAND;
            string key = _xdata.ObjectCommands.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.WingCommands.NameExists(match)) {
            string dataType = Literal.DATATYPE_WINGCMD;
            string key = _xdata.WingCommands.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.UserCommandIDs.ContainsKey(match)) {
            string dataType = Literal.DATATYPE_OBJCOMMAND;
            string key = _xdata.UserCommandIDs[match];
            return new Literal(key, match, dataType);
        } else if (_xdata.UserWingCommandIDs.ContainsKey(match)) {
            string dataType = Literal.DATATYPE_WINGCMD;
            string key = _xdata.UserWingCommandIDs[match];
            return new Literal(key, match, dataType);
        } else if (_xdata.FlightReturns.NameExists(match)) {
            string dataType = Literal.DATATYPE_FLRET;
            string key = _xdata.FlightReturns.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.SectorNames.NameExists(match)) {
            string dataType = "65544";
            string key = _xdata.SectorNames.GetKey(match);
            // Any sector name marks the script as referring to sectors.
            _script.SectorRefs = true;
            return new Literal(key, match, dataType);
        } else if (_xdata.StationSerials.NameExists(match)) {
            string dataType = Literal.DATATYPE_STATIONSERIAL;
            string key = _xdata.StationSerials.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.TransportClasses.NameExists(match)) {
            string dataType = Literal.DATATYPE_TRANSPORTCLASS;
            string key = _xdata.TransportClasses.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.Relations.NameExists(match)) {
            string dataType = Literal.DATATYPE_RELATION;
            string key = _xdata.Relations.GetKey(match);
            return new Literal(key, match, dataType);
        } else if (_xdata.ScriptDataTypes.NameExists(match)) {
            string dataType = Literal.DATATYPE_DATATYP;
            string key = _xdata.ScriptDataTypes.GetKey(match);
            // Data type keys are renumbered: 2 and 3 get 131072 added, keys 6 to 8, 17, 23 and 26
            // get 65536 added, and others stay. Example: key 7 becomes 65543, key 4 stays 4.
            int k = int.Parse(key);
            if (k == 2)
                k = 131074;
            else if (k == 3)
                k = 131075;
            else if (k >= 6 && k <= 8)
                k += 65536;
            else if (k == 17)
                k += 65536;
            else if (k == 23)
                k += 65536;
            else if (k == 26)
                k += 65536;
            return new Literal(k.ToString(), match, dataType);
        } else if (_xdata.ParamTypes.NameExists(match)) {
            string dataType = Literal.DATATYPE_SCRIPTDEF;
            string key = _xdata.ParamTypes.GetKey(match);
            return new Literal(key, match, dataType);
        }

        // No table knows the name; callers turn null into a parse error.
        return null;
    }

	/// <summary>
	/// Converts the infix and postfix token notation for an expression 
	/// into the parser's command parameter notation for expressions.
	/// </summary>
	/// <param name="cmd">The command that will handle the expression parameters.</param>
	/// <param name="postfix">An ArrayList of Tokens in postfix notation (e.g. "5 5 +")</param>
	/// <param name="infix">An Array list of Tokens in infix notation (e.g. "( 5 + 5 )").</param>
    void convertExpressionParameters(ScriptCommandExpression cmd, List<Token> postfix, List<Token> infix)
	{
		// First pass adds the postfix tokens in order as parameters: operands become variables
		// with the first character dropped, constants and special tokens are resolved as in
		// parseParameters and resolveLiteral, and anything else is an operator.
		for (int i=0;i<postfix.Count;i++)
		{
			Token t = postfix[i];
			
			if (t.Type == Token.TokenType.OPERAND)
			{
				string varName = t.Value.Substring(1, t.Value.Length-1);
				
				Variable v;
				
				if (_script.variableExists(varName))
				{
					v = _script.getVariableFromName(varName);
				}
				else
				{
					v = new Variable(_script.Variables.Count.ToString(), varName);
                    if (!_inComment)
                        _script.addVariable(v);
                }
				
				cmd.addParameterFromCodearray(v);
			}
			else if (t.Type == Token.TokenType.CONSTANT)
			{
				string value = t.Value.Substring(1, t.Value.Length-2);
				
				// As in parseParameters, unknown constant names fail at once.
				string cid = _xdata.Constants.GetKey(value);

				if (cid == null)
					throw new XSE_ParseException("Unrecognised constant: " + t.Value, _lineNumber);

                if (_gameTarget == GameMode.X2)
                    cid = ConvertX2Constants(cid);

				Constant c = new Constant(cid, value);
				cmd.addParameterFromCodearray(c);
			}
			else if (t.Type == Token.TokenType.STRING)
			{
				Literal value = new Literal(t.Value, Literal.DATATYPE_STRING);
				cmd.addParameterFromCodearray(value);
			}
            else if (t.Type == Token.TokenType.SPECIAL) {
                Literal value = resolveLiteral(t.Value);
                if (value != null)
                    cmd.addParameterFromCodearray(value);
                else
                    throw new XSE_ParseException("Cannot resolve literal: " + t.Value, _lineNumber);
            
            }
			else if (t.Type == Token.TokenType.NUMBER)
			{
				Literal value = new Literal(t.Value, Literal.DATATYPE_INT);
				cmd.addParameterFromCodearray(value);
			}
            else if (t.Type == Token.TokenType.NULL)
            {
                Parameter p = new Parameter(Parameter.ParamType.Null);
                cmd.addParameterFromCodearray(p);
            }
			else // opcode
			{
				// The operator literal takes its code from OperatorConverter; the unary minus code
				// 65555, mapped from "--", is shown as "-".
				Literal op = new Literal(OperatorConverter[t.Value], t.Value, Literal.DATATYPE_OP);
                if (op.ID == "65555")
                    op.Value = "-";

				cmd.addParameterFromCodearray(op);
			}
		}

		foreach (Token t in infix)
		{
			if (t.isOperand())
			{
				// Each operand becomes a negative reference to its postfix position, found by
				// object identity. cnt starts at -1 and drops by one for every postfix token
				// passed, so the token at index k gives -(k+1): index 0 gives -1, index 2 gives
				// -3.
				int cnt = -1;
				foreach (Token t2 in postfix)
				{
					if (t2.isOperand() && (object)t2 == (object)t)
					{
						break;
					}
					
					cnt--;
				}
				
				// add drop variable
				cmd.addOperax(cnt.ToString());
			}
			else
			{
				string op = t.Value;
				
				// Operators in infix order are written as their codes; unknown text fails the
				// line.
				if (OperatorConverter.ContainsKey(op))
				{
					cmd.addOperax(OperatorConverter[op]);
				}
				else
				{
					throw new XSE_ParseException("Error while compiling expression: " + op + " is not an operator.", _lineNumber);
				}

			}
		}
	}

	/// <summary>
	/// Helper function to convert X2 constant codes into X3.
	/// </summary>
	/// <param name="id">X2 constant ID</param>
	/// <returns>X3 constant code</returns>
	private string ConvertX2Constants(string id)
	{
		// Ids 0, 1, 3, 4, 5, 6 and 11 get 65536 added and others are returned unchanged: "3" gives
		// "65539", "2" stays "2". A non-numeric id makes int.Parse throw FormatException.
		int i = int.Parse(id);
		
		switch(i)
		{
			case 0:
				i += 65536;
				break;
			case 1:
				i += 65536;
				break;
			case 3:
				i += 65536;
				break;
			case 4:
				i += 65536;
				break;
			case 5:
				i += 65536;
				break;
			case 6:
				i += 65536;
				break;
			case 11:
				i += 65536;
				break;
		}
        
		return i.ToString();
	}

	/// <summary>
	/// Initialises the list of expression operators to their X3 code
	/// (e.g. "!=" = 1).
	/// </summary>
    void setupOperatorConverter()
    {
        // Codes 0 to 17 cover the binary operators and parentheses; the three unary operators use
        // separate codes from 65554 to 65556. "mod" and "%" both give 15.
        OperatorConverter["=="] = "0";
        OperatorConverter["!="] = "1";
        OperatorConverter[">"] = "2";
        OperatorConverter["<"] = "3";
        OperatorConverter[">="] = "4";
        OperatorConverter["<="] = "5";
        OperatorConverter["&"] = "6";
        OperatorConverter["|"] = "7";
        OperatorConverter["^"] = "8";
        OperatorConverter["AND"] = "9";
        OperatorConverter["OR"] = "10"; //LOGICALOR
        OperatorConverter["+"] = "11"; //ADD
        OperatorConverter["-"] = "12"; // SUBTRACT
        OperatorConverter["*"] = "13"; // MULTIPLY!
        OperatorConverter["/"] = "14";
        OperatorConverter["mod"] = "15"; //MOD
        OperatorConverter["MOD"] = "15"; //MOD
        OperatorConverter["%"] = "15"; //MOD
        OperatorConverter["("] = "16"; // OPENPAREN
        OperatorConverter[")"] = "17"; // CLOSEPAREN
        OperatorConverter["~"] = "65554"; // COERCE
        OperatorConverter["!"] = "65556"; // NEGATE
        OperatorConverter["--"] = "65555"; // UNARYMINUS
    }
}
	
}
