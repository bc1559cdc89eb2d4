#!/usr/bin/python3
# Stand-in for the network device these tools manage: a telnet shell (plain and TLS), FTP, the HTTP access query and
# the binary protocol port (login, registry list/read/write, monitor) and the UDP beacon, all doing their work on a local folder that plays
# the device's file system. The registry (shared by telnet and the protocol port) lives in flash/jnior.ini on a
# series 3 model; later models keep it in flash/registry/registry.ini and write flash/jnior.ini as its copy.
# Start: /usr/bin/python3 stubs/device/jnior_device.py ROOT [--address 127.0.0.1] [--telnet-port 23] ...  (see --help)
import argparse, binascii, fnmatch, io, logging, os, posixpath, re, shutil, socket, socketserver, ssl, stat, struct
import subprocess, tempfile, threading, time, zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer

log = logging.getLogger('device')
INI = 'flash/jnior.ini'
REBOOT_PAUSE = 2
IAC, SB, SE, WILL, DONT = 255, 250, 240, 251, 254


def stamp(t=None, ms=True):
    """Time as the device writes it (in GMT, which .NET's DateTime.Parse reads): MM/dd/yy HH:mm:ss.fff GMT."""
    t = time.time() if t is None else t
    return time.strftime('%m/%d/%y %H:%M:%S', time.gmtime(t)) + ('.%03d' % (t % 1 * 1000) if ms else '') + ' GMT'


def unquote(v):
    return v[1:-1] if len(v) > 1 and v[0] == v[-1] == '"' else v


class Device:
    """State shared by all services: the folder, the registry file, users, processes and boot."""

    def __init__(self, a):
        self.a, self.root = a, os.path.abspath(a.root)
        self.registry = INI if a.model.startswith('3') else 'flash/registry/registry.ini'
        version = tuple(int(n) for n in (a.os_version.split('.') + ['0', '0'])[:3])
        self.system = {'$Model': a.model, '$SerialNumber': a.serial, '$HostName': a.host, '$Version': a.os_version,
                       '$BuildTag': '0x%02x%02x%02x00' % version}  # read-only keys
        self.lock, self.booted = threading.RLock(), threading.Event()
        self.auth, self.users, self.procs, self.next_pid = DummyAuthorizer(), {}, {}, 1
        self.sessions, self.listeners, self.pending_update = set(), [], None
        os.makedirs(self.root, exist_ok=True)
        self.reset_users()
        self.boot(False)

    def path(self, cwd, p):
        """Device path (absolute, normalised, never above /) and the local path that plays it."""
        v = '/' + posixpath.normpath(posixpath.join(cwd, p or '.')).strip('/')
        return v, os.path.join(self.root, v[1:])

    def reset_users(self):
        self.users.clear()
        self.auth.user_table.clear()
        for u in self.a.user:
            self.add_user(*u.split(':', 1), level='a')

    def add_user(self, name, password, level):
        self.users[name.lower()] = (name, password, level)
        if level != 'd':
            self.auth.add_user(name, password, self.root, perm='elradfmwMT')

    def syslog(self, text, name='jniorsys.log'):
        with open(os.path.join(self.root, name), 'a', newline='') as f:
            f.write('%s, %s\r\n' % (stamp(), text))

    def boot(self, again=True):
        with self.lock:
            self.boot_time = time.time()
            self.procs.clear()
            if self.pending_update:  # an OS update file's "OSUPD 0x<build tag>" takes effect at boot
                tag = int(self.pending_update, 16)
                self.system['$BuildTag'], self.pending_update = self.pending_update, None
                self.system['$Version'] = '%d.%d.%d' % (tag >> 24, tag >> 16 & 255, tag >> 8 & 255)
            for d in ('flash', 'temp'):
                os.makedirs(os.path.join(self.root, d), exist_ok=True)
            if not os.path.exists(os.path.join(self.root, self.registry)):
                self.reg_save(self.reg_load(os.path.join(self.root, INI)))  # a first boot takes it from jnior.ini
            boot_log = os.path.join(self.root, 'jniorboot.log')
            if again or not os.path.exists(boot_log):
                open(boot_log, 'w').close()
                for line in ('Model %s s/n %s starting' % (self.a.model, self.a.serial),
                             'OS version %s' % self.system['$Version'],
                             'Registry loaded, %d keys' % len(self.reg_load()), 'Boot complete'):
                    self.syslog(line, 'jniorboot.log')
            self.syslog('System booted')
        self.booted.set()

    def reboot(self, erase):
        self.booted.clear()
        with self.lock:
            for s in list(self.sessions):
                try:
                    s.shutdown(socket.SHUT_RDWR)
                except OSError:
                    pass
            if erase:
                for n in os.listdir(self.root):
                    p = os.path.join(self.root, n)
                    shutil.rmtree(p) if os.path.isdir(p) and not os.path.islink(p) else os.remove(p)
                self.reset_users()
        threading.Timer(REBOOT_PAUSE, self.boot).start()

    def reg_load(self, local=None):
        """Registry keys from an ini file: [a/b] sections hold the keys a/b/<name> = value."""
        keys, section = {}, ''
        try:
            with open(local or os.path.join(self.root, self.registry), encoding='latin-1') as f:
                lines = f.read().splitlines()
        except FileNotFoundError:
            return keys
        for line in map(str.strip, lines):
            if line.startswith('['):
                section = line.strip('[]').strip('/')
            elif '=' in line and line[0] not in ';#':
                k, v = line.split('=', 1)
                keys[(section + '/' if section else '') + k.strip()] = unquote(v.strip())
        return keys

    def reg_save(self, keys):
        sections = {}
        for k, v in keys.items():
            s, _, n = k.rpartition('/')
            sections.setdefault(s, []).append('%s = %s' % (n, v))
        text = ''.join(('[%s]\r\n' % s if s else '') + ''.join(l + '\r\n' for l in sorted(sections[s])) + '\r\n'
                       for s in sorted(sections))
        for name in {self.registry, INI}:
            os.makedirs(os.path.dirname(os.path.join(self.root, name)), exist_ok=True)
            with open(os.path.join(self.root, name), 'w', encoding='latin-1', newline='') as f:
                f.write(text)


class Shell(socketserver.BaseRequestHandler):
    """One telnet session: login, then a command line over the device's folder."""

    def handle(self):
        self.dev, self.buf, self.iac, self.cr = self.server.dev, bytearray(), 0, False
        self.dev.booted.wait()
        try:
            if self.server.tls:
                self.request = self.server.tls.wrap_socket(self.request, server_side=True)
            with self.dev.lock:
                self.dev.sessions.add(self.request)
            self.session()
        except (OSError, EOFError):  # the client left, or a reboot closed the session
            pass
        finally:
            self.dev.sessions.discard(self.request)

    def send(self, text):
        self.request.sendall(text.encode('latin-1', 'replace'))

    def byte(self):
        """Next data byte from the client; telnet option negotiation (IAC ...) is read and dropped."""
        while True:
            if not self.buf:
                data = self.request.recv(4096)
                if not data:
                    raise EOFError
                self.buf += data
            b, st = self.buf.pop(0), self.iac
            if st == 0 and b != IAC or st == 1 and b == IAC:
                self.iac = 0
                return b
            if st == 0:
                self.iac = 1
            elif st == 1:
                self.iac = 2 if WILL <= b <= DONT else 3 if b == SB else 0
            elif st == 2:
                self.iac = 0
            else:  # inside a subnegotiation, which ends with IAC SE
                self.iac = 4 if b == IAC else 0 if st == 4 and b == SE else 3

    def line(self, echo=True):
        """A line ended by CR, LF or CRLF, echoed back with CRLF (passwords are not echoed)."""
        out = bytearray()
        while True:
            b = self.byte()
            if b == 0 or b == 10 and self.cr:  # NUL, or the LF of a CRLF
                self.cr = b == 0 and self.cr
                continue
            self.cr = b == 13
            if b in (10, 13):
                break
            if b in (8, 127):
                del out[-1:]
            else:
                out.append(b)
        text = out.decode('latin-1')
        self.send((text if echo else '') + '\r\n')
        return text

    def confirm(self, question):
        self.send(question + ' (y/n) ')
        b = self.byte()
        while b in (0, 10, 13):
            b = self.byte()
        while self.buf[:1] in (b'\0', b'\r', b'\n'):
            del self.buf[:1]
        self.cr = False
        self.send(chr(b) + '\r\n')
        return chr(b) in 'yY'

    def prompt(self):
        return '%s %s> ' % (self.dev.a.host, self.cwd)

    def session(self):
        a = self.dev.a
        self.send('\r\nModel %s  s/n %s  %s\r\n\r\n' % (a.model, a.serial, a.host))
        for _ in range(3):
            self.send('login: ')
            name = self.line()
            self.send('password: ')
            password = self.line(False)
            user = self.dev.users.get(name.lower())
            if user and user[1] == password and user[2] != 'd':
                break
            self.send('Login incorrect\r\n\r\n')
        else:
            return
        self.user, self.cwd = user[0], '/'
        log.info('%s logged in as %s', self.client_address[0], self.user)
        self.send('\r\n' + self.prompt())
        while True:
            cmd = self.line().strip()
            name, _, rest = cmd.partition(' ')
            log.info('%s: %s', self.user, cmd)
            do = getattr(self, 'do_' + name, None)
            try:
                out = '' if not cmd else do(rest.split(), rest) if do else name + ': command not found'
            except OSError as e:
                out = '%s: %s' % (name, e.strerror)
            if out is None:
                return
            out = out.replace('\r\n', '\n').replace('\n', '\r\n')
            self.send(out + ('\r\n' if out and not out.endswith('\r\n') else '') + self.prompt())

    def expand(self, p):
        """(device path, local path) pairs for a path that may end in a * ? pattern; empty when none exist."""
        v, l = self.dev.path(self.cwd, p)
        if not any(c in p for c in '*?['):
            return [(v, l)] if os.path.lexists(l) else []
        d, pattern = posixpath.split(v)
        ld = self.dev.path('/', d)[1]
        names = sorted(os.listdir(ld)) if os.path.isdir(ld) else []
        return [(posixpath.join(d, n), os.path.join(ld, n)) for n in names if fnmatch.fnmatch(n, pattern)]

    def long_line(self, name, local):
        st = os.stat(local)
        return '%s %3d %-8s %-8s %10d %s %s' % (stat.filemode(st.st_mode), st.st_nlink, self.user, 'admin',
                                               st.st_size, stamp(st.st_mtime, False), name)

    def do_ls(self, args, rest):
        out, long = [], '-l' in args
        for p in [a for a in args if not a.startswith('-')] or ['']:
            found = self.expand(p)
            if not found:
                out.append('%s: No such file or directory' % (p or self.cwd))
                continue
            entries = []
            for v, l in found:
                if os.path.isdir(l) and not any(c in p for c in '*?['):  # a folder lists its contents
                    entries += [(n, os.path.join(l, n)) for n in sorted(os.listdir(l))]
                else:
                    entries.append((posixpath.basename(v), l))
            if long:
                out.append('total %d' % len(entries))
            out += [self.long_line(n, l) if long else n for n, l in entries]
        return '\n'.join(out)

    def do_cat(self, args, rest):
        out = []
        for p in args:
            found = self.expand(p)
            if not found:
                out.append('%s does not exist' % p)
            for v, l in found:
                if os.path.isdir(l):
                    out.append('%s is a directory' % v)
                else:
                    with open(l, 'rb') as f:
                        out.append(f.read().decode('latin-1').rstrip('\r\n'))
        return '\n'.join(out)

    def do_rm(self, args, rest):
        out = []
        for p in args:
            found = self.expand(p)
            if not found:
                out.append('%s does not exist' % p)
            for v, l in found:
                if v == '/':
                    out.append('/ can not be removed')
                elif not os.path.isdir(l):
                    os.remove(l)
                elif not os.listdir(l):
                    os.rmdir(l)
                elif self.confirm('%s is not empty, remove it and its contents, ok to proceed?' % v):
                    shutil.rmtree(l)
        return '\n'.join(out)

    def do_mkdir(self, args, rest):
        out = []
        for p in args:
            v, l = self.dev.path(self.cwd, p)
            if os.path.exists(l):
                out.append('%s already exists' % v)
            else:
                os.makedirs(l)
        return '\n'.join(out)

    def do_cd(self, args, rest):
        v, l = self.dev.path(self.cwd, args[0] if args else '/')
        if not os.path.isdir(l):
            return '%s does not exist' % v
        self.cwd = v
        return ''

    def do_ps(self, args, rest):
        return '\n'.join(['  PID  Command'] + ['%5d: %s (running)' % p for p in sorted(self.dev.procs.items())])

    def do_kill(self, args, rest):
        out = []
        for p in (a for a in args if not a.startswith('-')):
            if self.dev.procs.pop(int(p) if p.isdigit() else p, None) is None:
                out.append('process %s not found' % p)
        return '\n'.join(out)

    def do_java(self, args, rest):
        cmdline = rest.strip().rstrip('&').strip()
        if not args or not os.path.isfile(self.dev.path(self.cwd, args[0])[1]):
            return '%s does not exist' % (args[0] if args else 'application')
        with self.dev.lock:
            pid, self.dev.next_pid = self.dev.next_pid, self.dev.next_pid + 1
            self.dev.procs[pid] = cmdline
        return 'process %d started' % pid

    def do_macro(self, args, rest):
        """Runs a macro of the macro file at the root as the Cinema application would, which the stand-in cannot: it
        records the macro's steps in time order in /macro.log. The file's rows "Macro Name", "Action" and "Data" give
        each column's device, action and data; a macro's row gives the time (mm:ss) of each column it runs."""
        found = self.expand('/macro*.csv')
        if not found:
            return 'no macro file'
        with open(found[0][1], encoding='latin-1') as f:
            rows = [line.rstrip('\r\n').split(',') for line in f]
        cell = lambda row, c: row[c] if c < len(row) else ''
        head, keys = {row[0]: row for row in rows[:3]}, ('Macro Name', 'Action', 'Data')
        macro = next((row for row in rows[3:] if row[0] == rest.strip()), None)
        if macro is None or not all(k in head for k in keys):
            return '%s not found in %s' % (rest.strip(), found[0][0])
        steps = sorted((tuple(int(n) for n in cell(macro, c).split(':') if n.isdigit()), ' '.join(
            [cell(macro, c)] + [cell(head[k], c) for k in keys if cell(head[k], c)]))
            for c in range(1, len(macro)) if cell(macro, c))
        self.dev.syslog('Macro %s: %s' % (macro[0], '; '.join(s for _, s in steps)), 'macro.log')
        return 'macro %s run, %d actions' % (macro[0], len(steps))

    def do_date(self, args, rest):
        return stamp()

    def do_stats(self, args, rest):
        a, dev = self.dev.a, self.dev
        up = int(time.time() - dev.boot_time)
        ram = os.sysconf('SC_AVPHYS_PAGES') * os.sysconf('SC_PAGE_SIZE') // 1024
        return '\n'.join(['Model %s' % a.model, 'Serial Number %s' % a.serial, 'Host Name %s' % a.host,
                          'OS Version %s' % dev.system['$Version'], 'Boot Time %s' % stamp(dev.boot_time),
                          'Uptime %d days %02d:%02d:%02d' % (up // 86400, up // 3600 % 24, up // 60 % 60, up % 60),
                          'Free RAM: %dKB' % ram, 'Free Disk: %dKB' % (shutil.disk_usage(dev.root).free // 1024),
                          'Processes: %d' % len(dev.procs), 'Sessions: %d' % len(dev.sessions)])

    def do_netstat(self, args, rest):
        if '-c' in args:
            v, l = self.dev.path('/', 'temp/network.pcap')
            with open(l, 'wb') as f:  # a capture file with its header; the stand-in sees no packets to record
                f.write(struct.pack('<IHHiIII', 0xa1b2c3d4, 2, 4, 0, 0, 65535, 1))
            return '0 packets captured to %s' % v
        out = ['Proto  Local Address          Remote Address         State']
        out += ['TCP    %-22s %-22s LISTEN' % ('%s:%d' % l, '*:*') for l in self.dev.listeners]
        for s in list(self.dev.sessions):
            try:
                out.append('TCP    %-22s %-22s ESTABLISHED' % ('%s:%d' % s.getsockname(), '%s:%d' % s.getpeername()))
            except OSError:
                pass
        return '\n'.join(out)

    def do_iolog(self, args, rest):
        v, l = self.dev.path('/', 'temp/auxio.log' if '-a' in args else 'temp/jniorio.log')
        open(l, 'w').close()  # the stand-in has no I/O channels, so its I/O log holds no events
        return '0 events saved to %s' % v

    def do_extern(self, args, rest):
        return '0 external modules'

    def do_registry(self, args, rest):
        t, dev = rest.strip(), self.dev
        with dev.lock:
            keys = dev.reg_load()
            if t == '' or t.endswith('/') and '=' not in t:
                prefix = t.strip('/')
                return '\n'.join('%s = %s' % kv for kv in sorted(keys.items())
                                 if not prefix or kv[0].startswith(prefix + '/'))
            if t.startswith('-i'):
                p = t[2:].strip()
                v, l = dev.path(self.cwd, p)
                if not os.path.isfile(l):
                    return '%s does not exist' % p
                imported = dev.reg_load(l)
                keys.update(imported)
                dev.reg_save(keys)
                return '%d keys imported from %s' % (len(imported), v)
            if t == '-s':
                dev.reg_save(keys)
                shutil.copy(os.path.join(dev.root, dev.registry), os.path.join(dev.root, dev.registry + '.bak'))
                return 'registry saved to /%s.bak' % dev.registry
            if '=' in t:
                k, v = (s.strip() for s in t.split('=', 1))
                v = unquote(v if dev.a.model.startswith('3') else re.sub(r'\\(.)', r'\1', v))
                if k.startswith('$'):
                    return '%s is read only' % k
                if v:
                    keys[k] = v
                else:
                    keys.pop(k, None)
                dev.reg_save(keys)
                return ''
            v = dev.system.get(t) if t.startswith('$') else keys.get(t)
            return '%s not defined' % t if v is None else '%s = %s' % (t, v)

    do_reg = do_registry

    def do_reboot(self, args, rest):
        erase = '-eraseall' in args
        question = 'Erase all files and the registry and reboot' if erase else 'Reboot'
        if '-f' not in args and not self.confirm(question + ', ok to proceed?'):
            return 'cancelled'
        self.send('Rebooting...\r\n')
        self.dev.reboot(erase)
        return None

    def do_jrupdate(self, args, rest):
        p = next((x for x in args if not x.startswith('-')), '')
        v, l = self.dev.path(self.cwd, p)
        if '-u' not in args or not os.path.isfile(l):
            return '%s does not exist' % (p or 'update file')
        with open(l, 'rb') as f:
            head = f.readline().decode('latin-1').split()
        if len(head) != 2 or head[0] != 'OSUPD':
            return '%s is not an OS update file' % v
        if not self.confirm('Update to %s, ok to proceed?' % posixpath.basename(v)):
            return 'cancelled'
        self.dev.pending_update = head[1]
        self.dev.syslog('OS update %s (%d bytes) applied' % (v, os.path.getsize(l)))
        return 'update %s applied, reboot to run it' % v

    def do_jar(self, args, rest):
        if len(args) < 2 or 'x' not in args[0]:
            return 'usage: jar -xv file'
        v, l = self.dev.path(self.cwd, args[1])
        if not zipfile.is_zipfile(l):
            return '%s does not exist or is not an archive' % args[1]
        out = []
        with zipfile.ZipFile(l) as z:
            for info in z.infolist():
                tv, tl = self.dev.path(self.cwd, info.filename)
                if info.is_dir():
                    os.makedirs(tl, exist_ok=True)
                    continue
                os.makedirs(os.path.dirname(tl), exist_ok=True)
                with z.open(info) as src, open(tl, 'wb') as dst:
                    shutil.copyfileobj(src, dst)
                if 'v' in args[0]:
                    out.append('inflated: %s' % tv)
        return '\n'.join(out)

    def do_useradd(self, args, rest):
        names = [a for a in args if not a.startswith('-')]
        if not names:
            return 'usage: useradd name [-a|-c|-d]'
        if names[0].lower() in self.dev.users:
            return '%s already exists' % names[0]
        self.send('password: ')
        first = self.line(False)
        self.send('retype password: ')
        if self.line(False) != first:
            return 'passwords do not match'
        level = next((a[1] for a in args if a in ('-a', '-c', '-d')), 'g')
        self.dev.add_user(names[0], first, level)
        return '%s added' % names[0]

    def do_exit(self, args, rest):
        return None


def net_string(s):
    """A string as .NET's BinaryWriter writes it: its UTF-8 length in 7-bit groups, then the bytes."""
    b, n, head = s.encode(), len(s.encode()), bytearray()
    while n >= 0x80:
        head.append(n & 0x7f | 0x80)
        n >>= 7
    return bytes(head + bytes([n])) + b


class Protocol(Shell):
    """One connection to the binary protocol port. A frame is 01 | size u16 | crc u16 | command | data (big-endian,
    size counts command and data); the telnet session's bookkeeping (boot wait, closed by a reboot) is shared."""
    LEVELS = {'a': 0x80, 'c': 0x40, 'g': 0x20}

    def take(self, n):
        while len(self.buf) < n:
            data = self.request.recv(4096)
            if not data:
                raise EOFError
            self.buf += data
        out, self.buf[:n] = bytes(self.buf[:n]), b''
        return out

    def short(self):
        return struct.unpack('>h', self.data.read(2))[0]

    def string(self):
        """A .NET string (see net_string), kept to Latin-1 like the registry file."""
        n = shift = 0
        while True:
            b = self.data.read(1)[0]
            n, shift = n | (b & 0x7f) << shift, shift + 7
            if b < 0x80:
                return self.data.read(n).decode('utf-8', 'replace').encode('latin-1', 'replace').decode('latin-1')

    def reply(self, command, data):
        body = bytes([command]) + data
        self.request.sendall(struct.pack('>BHH', 1, len(body), binascii.crc_hqx(body, 0xffff)) + body)

    def monitor(self):
        """Model and version, 8 inputs of 8 bytes and 8 output bytes (all off: no I/O here), time in ms."""
        text = 'jr%s %s' % (self.dev.a.model, self.dev.system['$Version'])
        self.reply(0x01, net_string(text) + bytes(8 * 8 + 8) + struct.pack('>q', int(time.time() * 1000)))

    def session(self):
        dev, self.level, self.nonce = self.dev, 0xff, os.urandom(8).hex()
        self.monitor()
        while True:
            if self.take(1)[0] != 1:  # keep-alive 0x06, or anything else between frames
                continue
            size = struct.unpack('>HH', self.take(4))[0]
            body = self.take(size)
            self.data, command = io.BytesIO(body[1:]), body[0]
            if command == 0x7e:  # clear-text login: the user's level, or ff (none)
                name, password = self.string(), self.string()
                user = dev.users.get(name.lower())
                self.level = self.LEVELS[user[2]] if user and user[1] == password and user[2] != 'd' else 0xff
                log.info('%s: protocol login as %s, level %02x', self.client_address[0], name, self.level)
                self.reply(0x7d, bytes([self.level]))
            elif command == 0x80:  # nonce request
                self.reply(0x7f, net_string(self.nonce))
            elif command == 0x0a:  # output command: the monitor shows the outputs, which stay off
                self.monitor()
            elif command == 0x10:  # list a folder: child names, folders ending with /
                node, names = self.string().strip('/'), set()
                with dev.lock:
                    for k in dev.reg_load():
                        if not node or k.startswith(node + '/'):
                            head, slash, _ = k[len(node) + 1 if node else 0:].partition('/')
                            names.add(head + slash)
                self.reply(0x11, struct.pack('>h', len(names)) + b''.join(map(net_string, sorted(names))))
            elif command == 0x0b:  # read keys: every id is echoed, an unknown key with an empty value
                with dev.lock:
                    out, keys = [], dev.reg_load()
                for _ in range(self.short()):
                    uid, k = self.short(), self.string().strip('/')
                    v = ((dev.system if k.startswith('$') else keys).get(k) or '').encode('latin-1')
                    out.append(struct.pack('>hB', uid, len(v[:255])) + v[:255])
                self.reply(0x0c, struct.pack('>h', len(out)) + b''.join(out))
            elif command == 0x0d:  # write keys (an empty value removes the key); only an administrator may
                written = 0
                with dev.lock:
                    keys = dev.reg_load()
                    for _ in range(self.short()):
                        k, v = self.string().strip('/'), self.string()
                        if self.level == 0x80 and k and not k.startswith('$'):
                            written += 1
                            if v:
                                keys[k] = v
                            else:
                                keys.pop(k, None)
                    if written:
                        dev.reg_save(keys)
                self.reply(0x0e, struct.pack('>h', written))


class ShellServer(socketserver.ThreadingTCPServer):
    allow_reuse_address = daemon_threads = True

    def __init__(self, dev, address, tls=None, handler=Shell):
        self.dev, self.tls = dev, tls
        super().__init__(address, handler)


class Http(BaseHTTPRequestHandler):
    """The web server's access query, which tells clients the protocol port."""

    def do_GET(self):
        path, _, query = self.path.partition('?')
        if path != '/query.cgi' or 'access' not in query.split('&'):
            return self.send_error(404)
        body = ('<Access>\r\n<JniorServer>%d</JniorServer>\r\n</Access>\r\n' % self.server.dev.a.protocol_port).encode()
        self.send_response(200)
        self.send_header('Content-Type', 'text/xml')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, fmt, *args):
        log.info('http: ' + fmt, *args)


class Ftp(FTPHandler):
    def on_file_received(self, file):
        if os.path.realpath(file) == os.path.realpath(os.path.join(self.dev.root, self.dev.registry)):
            self.dev.syslog('/%s updated externally - reloaded Registry' % self.dev.registry)


ATTENTION = ('assertion', 'errors', 'memtest', 'sram', 'flash', 'dump', 'appstart', 'other')  # flag bits, from bit 0


def beacon_string(s):
    """A string as beacon messages carry it: its length (u16, big-endian), then ASCII."""
    b = s.encode('ascii', 'replace')
    return struct.pack('>H', len(b)) + b


class Beacon(socketserver.BaseRequestHandler):
    """One beacon datagram. QUERY (then the serial numbers that stay quiet) is answered with ANNOUNCE to the sender;
    BEACON (a flag byte) turns those answers off or on and ATTENTION clears the attention flags, each followed by an
    administrator's login on units from series 4 on (serial numbers from 600000000), and each answered with ANNOUNCE.
    A *.err or *.dmp file in the folder newer than the last reset raises the errors or dump flag; --attention NAME
    raises the others until a reset."""

    def string(self, data):
        return data.read(struct.unpack('>H', data.read(2))[0]).decode('ascii', 'replace')

    def handle(self):
        data, srv, serial = io.BytesIO(self.request[0]), self.server, int(self.server.dev.a.serial)
        try:
            command = self.string(data)
            if command == 'QUERY':
                n = struct.unpack('>h', data.read(2))[0]
                if serial in struct.unpack('>%di' % n, data.read(4 * n)):
                    return
            elif command in ('BEACON', 'ATTENTION'):
                enable = data.read(1)[0] if command == 'BEACON' else None
                if serial >= 600000000:
                    user = srv.dev.users.get(self.string(data).lower(), ('', None, ''))
                    if user[1] != self.string(data) or user[2] != 'a':
                        return log.info('beacon: %s refused', command)
                if command == 'BEACON':
                    srv.enabled = bool(enable)
                else:
                    srv.reset, srv.flags = time.time(), set()
            else:
                return
        except (struct.error, IndexError):
            return
        if srv.enabled:
            self.request[1].sendto(self.announce(), self.client_address)

    def announce(self):
        srv, dev, a = self.server, self.server.dev, self.server.dev.a
        flags, files, page = set(srv.flags), os.listdir(dev.root), os.sysconf('SC_PAGE_SIZE')
        for name, pattern in (('errors', '*.err'), ('dump', '*.dmp')):
            if any(os.path.getmtime(os.path.join(dev.root, f)) > srv.reset for f in fnmatch.filter(files, pattern)):
                flags.add(name)
        mac = '02:00:' + ':'.join('%02X' % b for b in struct.pack('>I', int(a.serial) & 0xffffffff))
        return (beacon_string('ANNOUNCE') + struct.pack('>iiH', int(a.serial), int(a.model), a.protocol_port) +
                b''.join(map(beacon_string, (a.host, '255.0.0.0', mac, dev.system['$Version']))) +
                struct.pack('>qqBBqq', int(dev.boot_time * 1000), int((time.time() + a.clock_offset) * 1000),
                            sum(1 << i for i, name in enumerate(ATTENTION) if name in flags), 0,
                            os.sysconf('SC_PHYS_PAGES') * page, os.sysconf('SC_AVPHYS_PAGES') * page))


class BeaconServer(socketserver.ThreadingUDPServer):
    allow_reuse_address = daemon_threads = True

    def __init__(self, dev, address, attention):
        self.dev, self.enabled, self.reset, self.flags = dev, True, 0, set(attention)
        super().__init__(address, Beacon)


def tls_context(host):
    """A TLS context with a self-signed certificate made for this run (the key files are deleted once loaded)."""
    with tempfile.TemporaryDirectory() as d:
        key, cert = os.path.join(d, 'key.pem'), os.path.join(d, 'cert.pem')
        subprocess.run(['openssl', 'req', '-x509', '-newkey', 'rsa:2048', '-nodes', '-days', '365', '-subj',
                        '/CN=' + host, '-keyout', key, '-out', cert], check=True, capture_output=True)
        context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
        context.load_cert_chain(cert, key)
        return context


def main():
    p = argparse.ArgumentParser(description='Stand-in for the network device these tools manage.')
    p.add_argument('root', help='folder that plays the device file system')
    p.add_argument('--address', default='127.0.0.1')
    p.add_argument('--telnet-port', type=int, default=23)
    p.add_argument('--tls-port', type=int, default=992, help='telnet over TLS')
    p.add_argument('--ftp-port', type=int, default=21)
    p.add_argument('--http-port', type=int, default=80)
    p.add_argument('--protocol-port', type=int, default=9200, help='binary protocol, announced by /query.cgi?access')
    p.add_argument('--model', default='410')
    p.add_argument('--serial', default='614000001')
    p.add_argument('--host', default='jnior', help='host name, shown in the prompt')
    p.add_argument('--os-version', default='1.9.0')
    p.add_argument('--user', action='append', help='NAME:PASSWORD, repeatable (default jnior:jnior)')
    p.add_argument('--beacon-port', type=int, default=9300, help='UDP beacon: answers queries, takes BEACON, ATTENTION')
    p.add_argument('--attention', action='append', default=[], choices=ATTENTION, help='raise a flag, repeatable')
    p.add_argument('--clock-offset', type=float, default=0, help='seconds the clock the beacon announces is off')
    a = p.parse_args()
    a.user = a.user or ['jnior:jnior']
    logging.basicConfig(level=logging.INFO, format='%(asctime)s %(name)s %(message)s')
    dev = Device(a)
    if a.beacon_port:  # UDP, so not among the TCP listeners that netstat shows
        beacon = BeaconServer(dev, (a.address, a.beacon_port), a.attention)
        threading.Thread(target=beacon.serve_forever, daemon=True).start()

    Ftp.dev, Ftp.authorizer, Ftp.banner = dev, dev.auth, 'Model %s FTP ready' % a.model
    servers = []  # (port, server); a port of 0 leaves that service off
    if a.ftp_port:
        servers.append((a.ftp_port, FTPServer((a.address, a.ftp_port), Ftp)))
    if a.http_port:
        http = ThreadingHTTPServer((a.address, a.http_port), Http)
        http.dev = dev
        servers.append((a.http_port, http))
    if a.tls_port:
        servers.append((a.tls_port, ShellServer(dev, (a.address, a.tls_port), tls_context(a.host))))
    if a.protocol_port:
        servers.append((a.protocol_port, ShellServer(dev, (a.address, a.protocol_port), handler=Protocol)))
    servers.append((a.telnet_port, ShellServer(dev, (a.address, a.telnet_port))))
    for port, server in servers:
        dev.listeners.append((a.address, port))
        threading.Thread(target=server.serve_forever, daemon=True).start()
    log.info('serving %s on %s ports %s', dev.root, a.address, ', '.join(str(port) for port, _ in servers))
    try:
        threading.Event().wait()
    except KeyboardInterrupt:
        pass


if __name__ == '__main__':
    main()
