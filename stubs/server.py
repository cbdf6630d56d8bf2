#!/usr/bin/env python3
"""Stand-in for the web services the program calls (sign-in, lesson texts, dubs, comments and
likes, speech scoring, dictionary, rankings, study group, word-test records, update appcast,
pictures and media).  Python 3 standard library + `openssl`.

  python3 stubs/server.py PORT [--app-version 1.0.0.0] [--ca-dir DIR]

An HTTP proxy on 127.0.0.1:PORT (PORT 0 picks a free one); the program reaches it through
http_proxy=http://127.0.0.1:PORT.  Absolute-URI requests are served directly; CONNECT host:443
gets 200, then TLS with a per-host certificate signed by a stand-in CA, then the same service.
The CA is DIR/ca.pem (+ ca.key), made with openssl when missing and reused when present, so
`cert-sync --user DIR/ca.pem` is needed once per CA; DIR defaults to $TMPDIR/stub-server-ca.
The line "stub server listening on 127.0.0.1:PORT ca=DIR/ca.pem" is printed once both are ready.
Replies depend on the path only, whatever the host.  State lives in memory for the server's life.

Data: stubs/content.json.  Accounts (user / password / uid): xiaoming / 123456 / 928 (the uid
that the program's own SQL names for levelsNumber), xiaohong / 654321 / 1046, and ten more pupils
(1101-1110, see content.json) that rank, dub and chat.  Every account is unpaid until a test
calls /stub/vip?uid=..&vip=1[&expire=YYYY-MM-DD].  Group 9971 starts with members 1101-1103;
/stub/group?uid=..&groupid=..&status=1 is the owner's decision on an application.  At start the
other pupils have 15 published dubs (12 on lesson 205001: two pages of ten) and 3 comments.
"""
import array, hashlib, json, math, os, re, socketserver, ssl, struct, subprocess, sys
import tempfile, threading, time, zlib
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, quote, urlsplit
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
AVATAR = "http://avatar.example/uc_server/avatar/%s.jpg"


def md5(s):
    return hashlib.md5(s.encode("utf-8")).hexdigest()


def stamp(t):
    return time.strftime("%Y-%m-%d %H:%M:%S", time.localtime(t))


# ---------------------------------------------------------------- data and state
class State:
    def __init__(self, content):
        c = self.c = content
        self.lock = threading.RLock()
        self.acc = {a["uid"]: a for a in c["accounts"]}
        self.by_name = {a["username"]: a for a in c["accounts"]}
        self.lessons = c["lessons"]
        self.items = {}          # id -> dub (type 3), shared sentence (type 2) or comment (type 0)
        self.next_id = 5001
        self.vip = {}            # uid -> (vipStatus, expireTime)
        self.groups = {}         # groupid -> {uid: status}
        self.messages = {}       # groupid -> [{uid, name, content, time}]
        self.recs = []           # scored recordings, oldest first
        self.files = {}          # recording file name -> WAV bytes
        self.exams = {}          # (uid, lesson, LessonId, TestId) -> entry
        now = time.time()
        seeded = []
        for uid, voaid, score, days, likes in c.get("dubs", []):
            seeded.append(self.add_dub(uid, voaid, score, [], now - days * 86400, likes))
        for k, uid, text in c.get("comments", []):
            self.add(0, uid, backId=seeded[k]["id"], text=text, t=now - 300, username=self.name(uid))
        for gid, g in c.get("groups", {}).items():
            self.groups[gid] = {u: "1" for u in g["members"]}
            self.messages[gid] = [{"uid": u, "name": self.name(u), "content": m,
                                   "time": stamp(now - 3600 * (len(g["messages"]) - i))}
                                  for i, (u, m) in enumerate(g["messages"])]

    def name(self, uid):
        a = self.acc.get(uid)
        return a["username"] if a else ""

    def add(self, typ, uid, t=None, **kw):
        with self.lock:
            it = dict(kw, id=str(self.next_id), type=typ, uid=uid, t=t or time.time(), likes=0)
            self.next_id += 1
            self.items[it["id"]] = it
            return it

    def add_dub(self, uid, voaid, score, wavs, t=None, likes=0, username=None):
        it = self.add(3, uid, t, voaid=voaid, score=int(score), wavs=wavs, username=username or self.name(uid))
        it["likes"] = likes
        it["videoUrl"] = "voa/dub/%s/%s.mp4" % (it["id"], voaid)   # served as the lesson's media
        return it

    def dubs(self, pred):
        with self.lock:
            return [d for d in self.items.values() if d["type"] == 3 and pred(d)]


# ---------------------------------------------------------------- pictures and sounds
_png = {}


def png(path):
    """A small blank PNG in a pale colour taken from the path (so pictures can be told apart)."""
    h = hashlib.md5(path.encode()).digest()
    rgb = bytes(200 + b % 56 for b in h[:3])
    if rgb not in _png:
        w, hgt = 64, 48
        raw = (b"\0" + rgb * w) * hgt
        chunk = lambda k, d: struct.pack(">I", len(d)) + k + d + struct.pack(">I", zlib.crc32(k + d))
        _png[rgb] = (b"\x89PNG\r\n\x1a\n" + chunk(b"IHDR", struct.pack(">IIBBBBB", w, hgt, 8, 2, 0, 0, 0))
                     + chunk(b"IDAT", zlib.compress(raw)) + chunk(b"IEND", b""))
    return _png[rgb]


_wav = {}


def wav(seconds, rate=8000, freq=200.0, amp=2000):
    """8000 Hz mono 16-bit WAV holding a low tone of the given length."""
    n = int(round(seconds * rate))
    if n not in _wav:
        period = [int(amp * math.sin(2 * math.pi * freq * i / rate)) for i in range(int(rate / freq))]
        a = array.array("h", (period * (n // len(period) + 1))[:n])
        if sys.byteorder == "big":
            a.byteswap()
        data = a.tobytes()
        _wav[n] = (b"RIFF" + struct.pack("<I", 36 + len(data)) + b"WAVEfmt "
                   + struct.pack("<IHHIIHH", 16, 1, 1, rate, rate * 2, 2, 16)
                   + b"data" + struct.pack("<I", len(data)) + data)
    return _wav[n]


def wav_samples(b):
    """The PCM samples of a WAV (channels interleaved), or None when b is not a PCM WAV."""
    if len(b) < 12 or b[:4] != b"RIFF" or b[8:12] != b"WAVE":
        return None
    pos, fmt, data = 12, None, None
    while pos + 8 <= len(b):
        cid, size = b[pos:pos + 4], struct.unpack("<I", b[pos + 4:pos + 8])[0]
        if cid == b"fmt " and size >= 16:
            fmt = struct.unpack("<HHIIHH", b[pos + 8:pos + 24])
        elif cid == b"data":
            data = b[pos + 8:pos + 8 + size]
            break
        pos += 8 + size + (size & 1)
    if fmt is None or data is None or fmt[0] != 1 or fmt[5] != 16:
        return None
    a = array.array("h")
    a.frombytes(data[:len(data) // 2 * 2])
    if sys.byteorder == "big":
        a.byteswap()
    return a


def score(sentence, samples):
    """Words = the sentence's words without punctuation; samples cut into as many equal slices;
    a word scores min(5, 5 * rms / 3000), one decimal; total = their mean, one decimal."""
    words = [w for w in (re.sub(r"^[^\w']+|[^\w']+$", "", t) for t in sentence.split()) if w]
    n, res = len(samples), []
    for i, w in enumerate(words):
        sl = samples[i * n // len(words):(i + 1) * n // len(words)]
        rms = math.sqrt(sum(x * x for x in sl) / len(sl)) if len(sl) else 0.0
        res.append({"index": i, "content": w, "score": round(min(5.0, 5 * rms / 3000), 1)})
    total = round(sum(r["score"] for r in res) / len(res), 1) if res else 0.0
    return total, res


def multipart(body, ctype):
    """Fields and files of a multipart body as the program's HttpPostData writes it: no CRLF
    between the file's bytes and the next boundary."""
    m = re.search(r'boundary="?([^";]+)"?', ctype or "")
    fields, files = {}, {}
    if not m:
        return fields, files
    for part in body.split(b"--" + m.group(1).strip().encode())[1:]:
        if part.startswith(b"--"):
            break
        if part.startswith(b"\r\n"):
            part = part[2:]
        head, sep, data = part.partition(b"\r\n\r\n")
        if not sep:
            continue
        head = head.decode("utf-8", "replace")
        nm = re.search(r'(?<![\w-])name="([^"]*)"', head)
        if not nm:
            continue
        if "filename=" in head:
            files[nm.group(1)] = data
        else:
            fields[nm.group(1)] = (data[:-2] if data.endswith(b"\r\n") else data).decode("utf-8", "replace")
    return fields, files


# ---------------------------------------------------------------- the services
class Service:
    def __init__(self, state, app_version):
        self.s, self.version = state, app_version
        self.routes = {
            "/user/login.jsp": self.login, "/stub/vip": self.stub_vip, "/stub/group": self.stub_group,
            "/api/textExamApi.jsp": self.text, "/voa/UnicomApi": self.unicom, "/voa/UnicomApi2": self.publish,
            "/voa/getTalkShowOtherWorks.jsp": self.works, "/voa/delShuoshuo.jsp": self.delete,
            "/test/eval": self.eval, "/management/getVoaTestRecord.jsp": self.records,
            "/nlp/checkgroups": self.check_group, "/nlp/addgroup": self.add_group,
            "/nlp/groupmessages": self.group_messages, "/nlp/sendmessage": self.send_message,
            "/ecollege/updateExamRecordNew.jsp": self.exam_update, "/ecollege/getExamDetailNew.jsp": self.exam_detail,
            "/ecollege/getTopicRanking.jsp": self.ranking, "/words/apiWord.jsp": self.word,
            "/data/newconcept/PrimaryEnglish.xml": self.appcast}

    def handle(self, req):
        """req: host, path, q (first value of each parameter), body, ctype -> (status, type, bytes)."""
        f = self.routes.get(req["path"].rstrip("/") or "/")
        if f:
            r = f(req, req["q"].get)
            if isinstance(r, tuple):
                return r
            return 200, "application/json;charset=utf-8", json.dumps(r, ensure_ascii=False).encode("utf-8")
        ext = req["path"].rsplit(".", 1)[-1].lower() if "." in req["path"].rsplit("/", 1)[-1] else ""
        if ext in ("jpg", "jpeg", "png", "gif"):
            return 200, "image/png", png(req["path"])
        if ext in ("mp3", "mp4", "wav"):
            return 200, "audio/wav", self.media(req["path"])
        return 404, "text/plain;charset=utf-8", b"not found\n"

    def account_json(self, a):
        vip, exp = self.s.vip.get(a["uid"], ("0", ""))
        return {"result": "success", "uid": a["uid"], "username": a["username"], "imgSrc": AVATAR % a["uid"],
                "vipStatus": vip, "credits": a["credits"], "email": a["email"], "sex": a["sex"], "expireTime": exp}

    def login(self, req, g):
        a = self.s.by_name.get(g("username", "").strip())
        if not a:
            return {"result": "failed", "message": "用户名不存在"}
        if md5(a["password"]) != g("password", "").strip().lower():
            return {"result": "failed", "message": "密码错误"}
        return self.account_json(a)

    def stub_vip(self, req, g):
        uid, vip = g("uid", ""), g("vip", "1")
        if uid not in self.s.acc or vip not in ("0", "1"):
            return {"result": "failed", "message": "unknown uid or vip not 0/1"}
        exp = g("expire") or (time.strftime("%Y-%m-%d", time.localtime(time.time() + 365 * 86400)) if vip == "1" else "")
        self.s.vip[uid] = (vip, exp)
        return {"result": "success"}

    def stub_group(self, req, g):
        st = g("status", "")
        if not g("uid") or not g("groupid") or st not in ("-1", "0", "1", "2", "3"):
            return {"result": "failed", "message": "uid, groupid and status (-1/0/1/2/3) needed"}
        with self.s.lock:
            self.s.groups.setdefault(g("groupid"), {})[g("uid")] = st
        return {"result": "success"}

    def text(self, req, g):
        l = self.s.lessons.get(g("voaid", ""))
        rows = [{"ParaId": str(i + 1), "IdIndex": "1", "Timing": "%.1f" % t0, "EndTiming": "%.1f" % t1,
                 "Sentence": en, "sentence_cn": cn, "ImgWords": "", "ImgPath": ""}
                for i, (en, cn, t0, t1) in enumerate(l["text"] if l else [])]
        return {"total": len(rows), "voatext": rows}

    # --- dubs, comments, likes, shared sentences
    def unicom(self, req, g):
        p, s = g("protocol", ""), self.s
        if p == "60001" and g("backId"):
            dub = s.items.get(g("backId"))
            if not dub or dub["type"] != 3:
                return {"Message": "no data", "Counts": 0, "data": []}
            with s.lock:
                cs = sorted((c for c in s.items.values() if c["type"] == 0 and c["backId"] == dub["id"]), key=lambda c: c["t"])
            if not cs:
                return {"Message": "no data", "Counts": 0, "data": []}
            return {"Message": "OK", "Counts": len(cs), "data": [
                {"ShuoShuoType": 0, "ShuoShuo": c["text"], "UserName": c["username"],
                 "backList": [{"agreeCount": str(dub["likes"])}]} for c in cs]}
        if p == "60001":
            try:
                page, per = max(1, int(g("pageNumber", "1"))), max(1, int(g("pageCounts", "10")))
            except ValueError:
                return {"Message": "error"}
            ds = sorted(s.dubs(lambda d: d["voaid"] == g("voaid")), key=lambda d: (-d["score"], -d["t"]))
            return {"Message": "OK", "TotalPage": max(1, -(-len(ds) // per)), "Counts": len(ds), "data": [
                {"id": d["id"], "videoUrl": d["videoUrl"], "ImgSrc": AVATAR % d["uid"], "UserName": d["username"],
                 "Userid": d["uid"], "score": str(d["score"]), "agreeCount": str(d["likes"])}
                for d in ds[(page - 1) * per:page * per]]}
        if p == "60002":
            dub = s.items.get(g("backId", ""))
            if not dub or dub["type"] != 3:
                return {"Message": "no data"}
            if not g("content", "").strip() or not g("userid"):
                return {"Message": "error"}
            s.add(0, g("userid"), backId=dub["id"], text=g("content"), username=g("username") or s.name(g("userid")))
            return {"Message": "OK"}
        if p == "60003":
            if not g("userid") or not g("voaid") or not g("content"):
                return {"Message": "error"}
            s.add(2, g("userid"), voaid=g("voaid"), idIndex=g("idIndex", ""), score=g("score", ""),
                  url=g("content"), username=g("username") or s.name(g("userid")))
            return {"Message": "OK"}
        if p == "61001":
            with s.lock:
                dub = s.items.get(g("id", ""))
                if not dub or dub["type"] != 3:
                    return {"Message": "no data"}
                dub["likes"] += 1
            return {"Message": "OK"}
        return {"Message": "error", "info": "unknown protocol"}

    def publish(self, req, g):
        try:
            b = json.loads(req["body"].decode("utf-8"))
            voaid, wavs = str(b.get("voaid") or ""), b.get("wavList") or []
            sc = float(b.get("score", 0))
        except (ValueError, AttributeError):
            return {"Message": "error"}
        uid = g("userid") or str(b.get("userid") or "")
        if not voaid or not isinstance(wavs, list) or not wavs or not uid:
            return {"Message": "error"}
        self.s.add_dub(uid, voaid, round(sc), wavs, username=b.get("username") or self.s.name(uid))
        return {"Message": "OK"}

    def works(self, req, g):
        ds = sorted(self.s.dubs(lambda d: d["uid"] == g("uid")), key=lambda d: -d["t"])
        l = lambda d: self.s.lessons.get(d["voaid"], {})
        return {"count": len(ds), "data": [
            {"id": d["id"], "TopicId": d["voaid"], "videoUrl": d["videoUrl"], "agreeCount": str(d["likes"]),
             "CreateDate": stamp(d["t"]), "Title": l(d).get("title", ""), "Title_cn": l(d).get("titleCn", "")}
            for d in ds]}

    def delete(self, req, g):
        with self.s.lock:
            it = self.s.items.get(g("id", ""))
            if not it or it["uid"] != g("userid"):
                return {"result": "0"}
            for k in [k for k, c in self.s.items.items() if c["type"] == 0 and c["backId"] == it["id"]] + [it["id"]]:
                del self.s.items[k]
        return {"result": "1"}

    # --- speech scoring and the recordings it keeps
    def eval(self, req, g):
        fields, files = multipart(req["body"], req["ctype"])
        f = files.get("file")
        samples = wav_samples(f) if f else None
        if samples is None:
            return {"result": "0", "message": "no WAV file in the 'file' part" if f else "no 'file' part"}
        sentence = fields.get("sentence", "")
        total, words = score(sentence, samples)
        safe = lambda v: re.sub(r"[^\w-]", "", v)[:24] or "0"
        with self.s.lock:
            n = len(self.s.recs) + 1
            name = "r%d_%s_%s.wav" % (n, safe(fields.get("newsId", "")), safe(fields.get("paraId", "")))
            url = "speech/%s/%s" % (safe(fields.get("userId", "")), name)
            self.s.files[name] = f
            self.s.recs.append({"uid": fields.get("userId", ""), "newsId": fields.get("newsId", ""),
                                "paraid": fields.get("paraId", ""), "idIndex": fields.get("IdIndex", ""),
                                "url": url, "score": str(total), "type": fields.get("type", ""), "t": time.time()})
        return {"result": "1", "data": {"sentence": sentence, "total_score": total, "word_count": len(words),
                                        "words": words, "URL": url}}

    def records(self, req, g):
        with self.s.lock:
            rs = [r for r in reversed(self.s.recs) if r["uid"] == g("userId") and r["newsId"] == g("newsid")]
        return {"size": len(rs), "data": [{k: r[k] for k in ("paraid", "idIndex", "url", "score")} for r in rs]}

    def media(self, path):
        name = path.rsplit("/", 1)[-1]
        if name in self.s.files:
            return self.s.files[name]
        l = self.s.lessons.get(name.rsplit(".", 1)[0])
        return wav(l["text"][-1][3] + 1.0 if l and l["text"] else 1.0)

    # --- study group
    def check_group(self, req, g):
        with self.s.lock:
            st = self.s.groups.get(g("groupid", ""), {}).get(g("uid", ""), "-1")
        return {"result": "success", "groupinfo": {"status": st}}

    def add_group(self, req, g):
        if not g("uid") or not g("groupid") or not g("reason", "").strip():
            return {"result": "failed", "message": "uid, groupid and reason needed"}
        with self.s.lock:
            grp = self.s.groups.setdefault(g("groupid"), {})
            if grp.get(g("uid")) not in ("1", "3"):
                grp[g("uid")] = "0"
            return {"result": "success", "state": grp[g("uid")]}

    def group_messages(self, req, g):
        with self.s.lock:
            return {"result": "success", "data": list(self.s.messages.get(g("groupid", ""), []))}

    def send_message(self, req, g):
        uid, gid = g("uid", ""), g("groupid", "")
        with self.s.lock:
            if self.s.groups.get(gid, {}).get(uid) not in ("1", "3"):
                return {"result": "failed", "message": "不是群成员"}
            if not g("content", "").strip():
                return {"result": "failed", "message": "内容为空"}
            self.s.messages.setdefault(gid, []).append(
                {"uid": uid, "name": g("groupuname") or self.s.name(uid), "content": g("content"), "time": stamp(time.time())})
        return {"result": "success"}

    # --- word-test records
    def exam_update(self, req, g):
        try:
            b = json.loads(req["body"].decode("utf-8"))
            uid, lesson, tests = str(b["uid"]), str(b["lesson"]), b.get("testList") or []
            with self.s.lock:
                for t in tests:
                    e = {"TestId": str(t["TestId"]), "score": "1" if str(t.get("AnswerResut")) == "1" else "0",
                         "userAnswer": str(t.get("UserAnswer", "")), "testMode": str(t.get("TestMode", "")),
                         "LessonId": str(t["LessonId"]), "testTime": str(t.get("TestTime", "")), "Lesson": lesson}
                    self.s.exams[(uid, lesson, e["LessonId"], e["TestId"])] = e
        except (ValueError, KeyError, TypeError, AttributeError):
            return {"result": 0, "message": "bad body"}
        return {"result": 1}

    def exam_detail(self, req, g):
        key = lambda e: tuple(int(x) if x.isdigit() else 0 for x in (e["LessonId"], e["TestId"]))
        with self.s.lock:
            es = sorted((e for k, e in self.s.exams.items() if k[:2] == (g("uid"), g("lesson"))), key=key)
        if not es:
            return {"result": 0}
        right, wrong = [e for e in es if e["score"] == "1"], [e for e in es if e["score"] != "1"]
        return {"result": 1, "totalRight": len(right), "totalWrong": len(wrong), "dataRight": right, "dataWrong": wrong}

    # --- ranking of every account by the scores of its dubs in the period
    def ranking(self, req, g):
        now = time.time()
        typ = g("type", "D").upper()
        if typ == "D":
            today = time.strftime("%Y-%m-%d")
            inside = lambda d: time.strftime("%Y-%m-%d", time.localtime(d["t"])) == today
        else:
            inside = lambda d: d["t"] >= now - (7 if typ == "W" else 30) * 86400
        try:
            start, total = max(0, int(g("start", "0"))), max(0, int(g("total", "10")))
        except ValueError:
            return {"result": 0, "data": []}
        rows = []
        for a in self.s.c["accounts"]:
            ds = self.s.dubs(lambda d: d["uid"] == a["uid"] and inside(d))
            rows.append({"uid": a["uid"], "name": a["username"], "imgSrc": AVATAR % a["uid"],
                         "count": str(len(ds)), "scores": str(sum(d["score"] for d in ds))})
        rows.sort(key=lambda r: (-int(r["scores"]), -int(r["count"]), int(r["uid"]) if r["uid"].isdigit() else 0))
        for i, r in enumerate(rows):
            r["ranking"] = str(i + 1)
        me = next((r for r in rows if r["uid"] == g("uid")), None)
        page = rows[start:start + total]
        return {"result": len(page), "data": page, "myranking": me["ranking"] if me else "0",
                "myname": me["name"] if me else "", "myimgSrc": me["imgSrc"] if me else AVATAR % "0",
                "mycount": me["count"] if me else "0", "myscores": me["scores"] if me else "0"}

    # --- dictionary and update appcast (XML)
    def word(self, req, g):
        q = g("q", "").strip()
        d = self.s.c["dictionary"].get(q.lower())
        x = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<data><result>%d</result><key>%s</key>" % (1 if d else 0, escape(q))
        if d:
            x += "<audio>%s</audio><pron>%s</pron><def>%s</def>" % (
                escape("http://static.quabetix.cn/words/audio/%s.mp3" % quote(q.lower())), escape(d[0]), escape(d[1]))
        return 200, "text/xml;charset=utf-8", (x + "</data>\n").encode("utf-8")

    def appcast(self, req, g):
        x = ("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<item><version>%s</version><url>http://%s/download/PrimaryEnglish-%s.zip</url></item>\n"
             % (escape(self.version), escape(req["host"] or "apps.example"), escape(self.version)))
        return 200, "text/xml;charset=utf-8", x.encode("utf-8")


# ---------------------------------------------------------------- TLS: stand-in CA, per-host certificates
class CA:
    def __init__(self, d):
        os.makedirs(d, exist_ok=True)
        self.pem, self.key = os.path.join(d, "ca.pem"), os.path.join(d, "ca.key")
        self.tmp = tempfile.mkdtemp(prefix="stub-tls-")
        self.lock, self.ctx, self.serial = threading.Lock(), {}, int(time.time() * 1000)
        if not (os.path.isfile(self.pem) and os.path.isfile(self.key)):
            cnf = self.write("ca.cnf", "[req]\ndistinguished_name=dn\nx509_extensions=v3\nprompt=no\n[dn]\n"
                             "CN=Stand-in Services CA %s\n[v3]\nbasicConstraints=critical,CA:TRUE\n"
                             "keyUsage=critical,keyCertSign,cRLSign\nsubjectKeyIdentifier=hash\n" % os.urandom(4).hex())
            self.run("req", "-x509", "-newkey", "rsa:2048", "-nodes", "-keyout", self.key + ".new",
                     "-out", self.pem + ".new", "-days", "3650", "-config", cnf)
            os.replace(self.key + ".new", self.key)
            os.replace(self.pem + ".new", self.pem)
        self.leaf = os.path.join(self.tmp, "leaf.key")
        self.run("genpkey", "-algorithm", "RSA", "-pkeyopt", "rsa_keygen_bits:2048", "-out", self.leaf)

    def write(self, name, text):
        p = os.path.join(self.tmp, name)
        with open(p, "w") as f:
            f.write(text)
        return p

    def run(self, *args):
        subprocess.run(("openssl",) + args, check=True, stdout=subprocess.DEVNULL, stderr=subprocess.PIPE)

    def context(self, host):
        with self.lock:
            if host not in self.ctx:
                self.serial += 1
                safe = re.sub(r"[^\w.-]", "_", host)
                ip = re.fullmatch(r"[\d.]+", host) or ":" in host
                ext = self.write(safe + ".ext", "subjectAltName=%s:%s\nbasicConstraints=CA:FALSE\n"
                                 "keyUsage=digitalSignature,keyEncipherment\nextendedKeyUsage=serverAuth\n"
                                 % ("IP" if ip else "DNS", host))
                csr, crt = os.path.join(self.tmp, safe + ".csr"), os.path.join(self.tmp, safe + ".crt")
                self.run("req", "-new", "-key", self.leaf, "-subj", "/CN=" + host[:64], "-out", csr)
                self.run("x509", "-req", "-in", csr, "-CA", self.pem, "-CAkey", self.key, "-set_serial",
                         str(self.serial), "-days", "397", "-sha256", "-extfile", ext, "-out", crt)
                ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
                ctx.load_cert_chain(crt, self.leaf)
                self.ctx[host] = ctx
            return self.ctx[host]


# ---------------------------------------------------------------- the proxy front
class Handler(BaseHTTPRequestHandler):
    protocol_version = "HTTP/1.1"
    timeout = 120
    tls_host = None
    service = ca = None

    def log_message(self, fmt, *args):
        sys.stderr.write(("[tls %s] " % self.tls_host if self.tls_host else "") + fmt % args + "\n")

    def do_CONNECT(self):
        host = self.path.rsplit(":", 1)[0].strip("[]")
        try:
            ctx = self.ca.context(host)
        except Exception as e:
            self.send_error(502, "no certificate for %s: %s" % (host, e))
            return
        self.send_response(200, "Connection established")
        self.end_headers()
        try:
            conn = ctx.wrap_socket(self.connection, server_side=True)
        except (ssl.SSLError, OSError):
            self.close_connection = True
            return
        self.connection = conn
        self.rfile = conn.makefile("rb")
        self.wfile = socketserver._SocketWriter(conn)
        self.tls_host = host
        self.close_connection = False

    def finish(self):
        try:
            super().finish()
        finally:
            if self.tls_host:
                try:
                    self.connection.close()
                except OSError:
                    pass

    def serve(self):
        u = urlsplit(self.path)
        host = u.hostname if u.scheme else (self.tls_host or (self.headers.get("Host") or "").split(":")[0])
        body = self.rfile.read(int(self.headers.get("Content-Length") or 0))
        ctype = self.headers.get("Content-Type") or ""
        q = {k: v[0] for k, v in parse_qs(u.query, keep_blank_values=True, encoding="utf-8", errors="replace").items()}
        try:
            status, typ, data = self.service.handle({"host": host or "", "path": u.path or "/", "q": q,
                                                     "body": body, "ctype": ctype})
        except Exception as e:
            status, typ, data = 500, "text/plain;charset=utf-8", ("stand-in error: %r\n" % e).encode()
        self.send_response(status)
        self.send_header("Content-Type", typ)
        self.send_header("Content-Length", str(len(data)))
        if self.close_connection:
            self.send_header("Connection", "close")
        self.end_headers()
        self.wfile.write(data)

    do_GET = do_POST = serve


class Server(ThreadingHTTPServer):
    daemon_threads = True
    allow_reuse_address = True

    def handle_error(self, request, client_address):
        if not isinstance(sys.exc_info()[1], ConnectionError):   # a client that hung up is no error
            super().handle_error(request, client_address)


def main(argv):
    opts, args, it = {"--app-version": "1.0.0.0", "--ca-dir": os.path.join(tempfile.gettempdir(), "stub-server-ca")}, [], iter(argv)
    for a in it:
        if a in opts:
            opts[a] = next(it)
        else:
            args.append(a)
    if len(args) != 1 or not args[0].isdigit():
        sys.exit(__doc__)
    with open(os.path.join(HERE, "content.json"), encoding="utf-8") as f:
        content = json.load(f)
    Handler.service = Service(State(content), opts["--app-version"])
    Handler.ca = CA(opts["--ca-dir"])
    srv = Server(("127.0.0.1", int(args[0])), Handler)
    print("stub server listening on 127.0.0.1:%d ca=%s" % (srv.server_address[1], Handler.ca.pem), flush=True)
    try:
        srv.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main(sys.argv[1:])
